/*
 * Runs the south room, with a ladder to the attic and a television. The ladder appears only once
 * the west lever flag is set, and needs two rungs, a banner bar and a poker, in either order;
 * whichever goes in second marks the ladder fixed and links it to RoomAttic. The TV toggles on and
 * off and shows static until the wires are used on it, and its two digit sprites take their frames
 * from the east room's safe code.
 */
using Godot;
using static AudioEngine;

public partial class RoomSouth : RoomBase
{
    public override void _Ready()
    {
        ConnectRoomChange("Areas/MoveLeft", "RoomEast", Sound.RoomChange);
        ConnectRoomChange("Areas/MoveRight", "RoomWest", Sound.RoomChange);
        ConnectRoomChange("Areas/MoveDown", "RoomFloor", Sound.RoomChange);

        GetNode<AnimatedSprite2D>("Sprites/TvStatic").Play("static");
    }

    protected override void SetDefaults()
    {
        // The lever flag belongs to RoomWest but is ensured here too, since this room reads it to
        // decide whether the ladder is there.
        State.Ensure("roomWestLeverPulled", "false");
        State.Ensure("roomSouthLadder1Fixed", "false");
        State.Ensure("roomSouthLadder2Fixed", "false");
        State.Ensure("roomSouthLadderFixed", "false");
        State.Ensure("roomSouthTvOn", "false");
        State.Ensure("roomSouthTvFixed", "false");
    }

    protected override void InitState()
    {
        OnEmptyUse("Areas/TV", () => {
            if (State["roomSouthTvOn"] == "false")
                turnTvOn();
            else
                turnTvOff();
        });

        OnEmptyUse("Areas/Ladder", () => {
            if (State["roomSouthLadderFixed"] == "false")
                ShowMessage("The rungs are missing");
        });

        OnItemUse(Item.Id.BannerBar, "Areas/Ladder", () => {
            State["roomSouthLadder1Fixed"] = "true";
            Inventory.ConsumeActiveItem();
            Show("Sprites/LadderRung1");
            AudioEngine.PlaySound(Sound.WoodHit);
            // Only the rung placed second finds the other flag set, so the link to the attic is
            // made once.
            if (State["roomSouthLadder2Fixed"] == "true") {
                State["roomSouthLadderFixed"] = "true";
                ConnectRoomChange("Areas/Ladder", "RoomAttic", Sound.LadderClimb);
            }
        });

        OnItemUse(Item.Id.Poker, "Areas/Ladder", () => {
            State["roomSouthLadder2Fixed"] = "true";
            Inventory.ConsumeActiveItem();
            Show("Sprites/LadderRung2");
            AudioEngine.PlaySound(Sound.WoodHit);
            if (State["roomSouthLadder1Fixed"] == "true") {
                State["roomSouthLadderFixed"] = "true";
                ConnectRoomChange("Areas/Ladder", "RoomAttic", Sound.LadderClimb);
            }
        });

        OnItemUse(Item.Id.Wires, "Areas/TV", () => {
            State["roomSouthTvFixed"] = "true";
            Inventory.ConsumeActiveItem();
            Show("Sprites/TvAntenna");
            AudioEngine.PlaySound(Sound.AntennaPlace);
            // If the TV is already on, the static goes at once; if it is off, turnTvOn later skips
            // the static because the fixed flag is set.
            if (State["roomSouthTvOn"] == "true") {
                Hide("Sprites/TvStatic");
                AudioEngine.StopSound(Sound.TvStatic);
            }
        });

        // Set initial display
        if (State["roomWestLeverPulled"] != "true") {
            Hide("Areas/Ladder");
            Hide("Sprites/Ladder");
        }
        if (State["roomSouthLadder1Fixed"] == "false")
            Hide("Sprites/LadderRung1");
        if (State["roomSouthLadder2Fixed"] == "false")
            Hide("Sprites/LadderRung2");
        // A re-entered room with both rungs relinks the ladder, since the handlers above link it
        // only when a rung is placed.
        if (State["roomSouthLadder1Fixed"] == "true" && State["roomSouthLadder2Fixed"] == "true")
            ConnectRoomChange("Areas/Ladder", "RoomAttic", Sound.LadderClimb);
        // Calling off then on for a TV that was on resets its display and restarts the static
        // sound if it is still unfixed.
        if (State["roomSouthTvOn"] == "true") {
            turnTvOff();
            turnTvOn();
        } else
            turnTvOff();
        if (State["roomSouthTvFixed"] == "false") {
            Hide("Sprites/TvAntenna");
        } setTvCode();
        GetNode<AnimationPlayer>("AnimationPlayer").Play("moveDigits");
    }

    private void setTvCode()
    {
        // Characters 2 and 3 of the safe code become digit frames by subtracting '0'; for a code
        // "4821" the frames are 2 and 1. The code needs at least four characters.
        int n1 = State["roomEastCorrectSafeCode"][2] - '0';
        int n2 = State["roomEastCorrectSafeCode"][3] - '0';
        GetNode<AnimatedSprite2D>("Sprites/TvDigit1").SetFrame(n1);
        GetNode<AnimatedSprite2D>("Sprites/TvDigit2").SetFrame(n2);
    }

    private void turnTvOn()
    {
        State["roomSouthTvOn"] = "true";
        Hide("Sprites/TvOff");
        if (State["roomSouthTvFixed"] == "true")
            Hide("Sprites/TvStatic");
        else {
            GetNode<AnimatedSprite2D>("Sprites/TvStatic").Play("static");
            AudioEngine.PlaySound(Sound.TvStatic, 0, true, true);
        }
    }

    private void turnTvOff()
    {
        State["roomSouthTvOn"] = "false";
        Show("Sprites/TvOff");
        AudioEngine.StopSound(Sound.TvStatic);
    }
}

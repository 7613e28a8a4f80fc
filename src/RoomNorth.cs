/*
 * Runs the north room, where the last puzzles meet: a knife opens the stitched wall to expose
 * wires, a crystal in the control panel starts the elevator ride and unlocks the door, and a key
 * in the lock plays the ending. Each step writes a string flag in State, and InitState both
 * registers the handlers and redraws sprites and areas from those flags, so re-entering the room
 * keeps its look. The two long sequences are async void methods, so the handler that starts them
 * returns at once while they run on over later frames.
 */
using Godot;
using static AudioEngine;

public partial class RoomNorth : RoomBase
{
    private AnimationPlayer _player;
    private ScreenShake _screenShake;

    public override void _Ready()
    {
        _player = GetNode<AnimationPlayer>("AnimationPlayer");
        _screenShake = GetNode<ScreenShake>("ScreenShake");
        _screenShake.Initialize(this);

        ConnectRoomChange("Areas/MoveLeft", "RoomWest", Sound.RoomChange);
        ConnectRoomChange("Areas/MoveRight", "RoomEast", Sound.RoomChange);
        ConnectRoomChange("Areas/MoveDown", "RoomFloor", Sound.RoomChange);
        // The window leads outside only until the crystal is placed; the crystal handler and the
        // redraw both hide this area afterwards.
        ConnectRoomChange("Areas/DoorWindow", "RoomOutside", Sound.RoomChange);
    }

    protected override void SetDefaults()
    {
        State.Ensure("roomNorthStitchOpened", "false");
        State.Ensure("roomNorthWiresTaken", "false");
        State.Ensure("roomNorthCrystalEntered", "false");
        State.Ensure("roomNorthDoorOpen", "false");
    }

    protected override void InitState()
    {
        OnEmptyUse("Areas/Door", async () => {
            // The door stays locked until the crystal flag is set; opening it swaps the door area
            // for the lock area, which takes Key2.
            if (State["roomNorthCrystalEntered"] == "false") {
                ShowMessage("It won't open");
                AudioEngine.PlaySound(Sound.DoorLocked);
            } else {
                State["roomNorthDoorOpen"] = "true";
                Hide("Areas/Door");
                Hide("Sprites/DoorClosed");
                Show("Areas/Lock");
                Show("Sprites/DoorOpen");
                AudioEngine.PlaySound(Sound.DoorOpen2);
            }
        });

        OnEmptyUse("Areas/Stitch", () => {
            if (State["roomNorthStitchOpened"] == "true") {
                Inventory.AddItem(Item.Id.Wires);
                State["roomNorthWiresTaken"] = "true";
                Hide("Areas/Stitch");
                Hide("Sprites/Wires");
            }
        });

        OnItemUse(Item.Id.Knife, "Areas/Stitch", () => {
            State["roomNorthStitchOpened"] = "true";
            Inventory.ConsumeActiveItem();
            Show("Sprites/WallBack");
            Show("Sprites/Wires");
            Show("Sprites/StitchOpen");
            AudioEngine.PlaySound(Sound.PaperTear);
        });

        OnItemUse(Item.Id.Crystal, "Areas/ControlPanel", () => {
            State["roomNorthCrystalEntered"] = "true";
            Inventory.ConsumeActiveItem();

            Hide("Areas/ControlPanel");
            Hide("Areas/DoorWindow");
            Show("Sprites/Crystal");

            // StartFinalScene is emitted before the ride begins, and doElevatorRide is started
            // without being awaited.
            EmitSignal(SignalName.StartFinalScene);

            doElevatorRide();
        });

        OnItemUse(Item.Id.Key2, "Areas/Lock", () => {
            Inventory.ConsumeActiveItem();

            playOutro();
        });

        // Set initial display
        if (State["roomNorthStitchOpened"] == "false") {
            // A closed stitch keeps the wall back, wires and opening hidden; the next check hides
            // the wires again once they were taken, which covers the opened-and-emptied case.
            Hide("Sprites/WallBack");
            Hide("Sprites/Wires");
            Hide("Sprites/StitchOpen");
        } if (State["roomNorthWiresTaken"] == "true") {
            Hide("Areas/Stitch");
            Hide("Sprites/Wires");
        }
        // Before the crystal, the arrival sprites are hidden; after it, the room is drawn as the
        // arrived elevator, with window and panel gone and StatusOn left showing.
        if (State["roomNorthCrystalEntered"] == "false") {
            Hide("Sprites/BackgroundFinal");
            Hide("Sprites/BrickWallLeft");
            Hide("Sprites/BrickWallRight");
            Hide("Sprites/Crystal");
            Hide("Sprites/StatusOn");
        } else {
            Hide("Areas/DoorWindow");
            Hide("Areas/ControlPanel");
            Hide("Sprites/BackgroundMoving");
            Hide("Sprites/BackgroundFinal");
            Hide("Sprites/StatusOff");
        }
        // An open door leaves the lock area showing, so Key2 can still be used after re-entering.
        if (State["roomNorthDoorOpen"] == "false") {
            Hide("Areas/Lock");
            Hide("Sprites/DoorOpen");
        } else {
            Hide("Areas/Door");
            Hide("Sprites/DoorClosed");
            Show("Sprites/DoorOpen");
        }
    }

    private async void doElevatorRide()
    {
        Hide("Areas");
        AudioEngine.PlaySound(Sound.PowerOn);

        await Sleep(2.3);

        AudioEngine.PlaySound(Sound.ElevatorMove);

        await Sleep(0.5);

        // Shake is set before the three loops, changed for the final moveUp and cleared with Reset
        // on arrival.
        _screenShake.SetTarget(6, 5);
        // Each pass awaits AnimationFinished, so moveUpLoop plays three times back to back before
        // the final moveUp.
        for (int i = 0; i < 3; i++)
        {
            _player.Play("moveUpLoop");
            await ToSignal(_player, AnimationPlayer.SignalName.AnimationFinished);
        }

        // BackgroundMoving is swapped for BackgroundFinal for the last climb; BackgroundFinal is
        // hidden again at the end, leaving the brick walls and StatusOn.
        Hide("Sprites/BackgroundMoving");
        Show("Sprites/BackgroundFinal");
        _player.Play("moveUp");
        _screenShake.SetTarget(2, 0.5f);
        await ToSignal(_player, AnimationPlayer.SignalName.AnimationFinished);

        AudioEngine.PlaySound(Sound.Ding);

        Hide("Sprites/StatusOff");
        Hide("Sprites/BackgroundFinal");
        Show("Areas");
        Show("Sprites/StatusOn");
        Show("Sprites/BrickWallLeft");
        Show("Sprites/BrickWallRight");
        _screenShake.Reset();
    }

    private async void playOutro()
    {
        Hide("Areas");
        AudioEngine.PlaySound(Sound.BrickUnlock);

        await Sleep(1.75);

        _player.Play("openWall");
        AudioEngine.PlaySound(Sound.DoorScrape);
        await ToSignal(_player, AnimationPlayer.SignalName.AnimationFinished);

        // The awaitable from PlaySound is kept, not awaited here, so the frame drops while the
        // birdsong goes on; EndGame waits for both.
        var birdsDone = AudioEngine.PlaySound(Sound.Birdsong);

        await Sleep(4);
        _player.Play("dropFrame");
        AudioEngine.PlaySound(Sound.FrameDrop);

        await birdsDone;

        EmitSignal(SignalName.EndGame);
    }
}

/*
 * Runs the west room: a lever, a poker, a fireplace and a frozen jug. Pulling the lever sets the
 * flag RoomSouth reads to show its ladder, and the poker is one of that ladder's rungs. Matches on
 * the logs light the fire, which fades the frozen jug over four seconds and only then marks it
 * melted, so the water jug can be taken.
 */
using Godot;
using static AudioEngine;

public partial class RoomWest : RoomBase
{
    public override void _Ready()
    {
        ConnectRoomChange("Areas/MoveLeft", "RoomSouth", Sound.RoomChange);
        ConnectRoomChange("Areas/MoveRight", "RoomNorth", Sound.RoomChange);
        ConnectRoomChange("Areas/MoveDown", "RoomFloor", Sound.RoomChange);
    }

    protected override void SetDefaults()
    {
        State.Ensure("roomWestLeverPulled", "false");
        State.Ensure("roomWestPokerTaken", "false");
        State.Ensure("roomWestFireLit", "false");
        State.Ensure("roomWestJugMelted", "false");
        State.Ensure("roomWestJugTaken", "false");
    }

    protected override void InitState()
    {
        OnEmptyUse("Areas/LeverArm", () => {
            State["roomWestLeverPulled"] = "true";
            Hide("Areas/LeverArm");
            Hide("Sprites/LeverArmUp");
            Show("Sprites/LeverArmDown");
            AudioEngine.PlaySound(Sound.LadderThud);
        });

        OnEmptyUse("Areas/Poker", () => {
            Inventory.AddItem(Item.Id.Poker);
            State["roomWestPokerTaken"] = "true";
            Hide("Areas/Poker");
            Hide("Sprites/Poker");
        });

        OnEmptyUse("Areas/Jug", () => {
            // The jug stays stuck until the melt tween's callback sets the flag, so clicking
            // during the fade still shows the frozen message.
            if (State["roomWestJugMelted"] == "true") {
                Inventory.AddItem(Item.Id.WaterJug);
                State["roomWestJugTaken"] = "true";
                Hide("Areas/Jug");
                Hide("Sprites/JugMelted");
            } else
                ShowMessage("It's frozen to the mantel...");
        });

        OnItemUse(Item.Id.Matches, "Areas/Logs", () => {
            State["roomWestFireLit"] = "true";
            Inventory.ConsumeActiveItem();

            Hide("Areas/Logs");
            Hide("Sprites/FireShadow");
            Hide("Sprites/FireShadowBack");
            Show("Sprites/Fire");
            Show("Sprites/FireLight");
            AudioEngine.PlaySound(Sound.FireStart);

            startFire();
            meltWater();
        });

        // Set initial display
        if (State["roomWestLeverPulled"] == "false") {
            Hide("Sprites/LeverArmDown");
        } else {
            Hide("Areas/LeverArm");
            Hide("Sprites/LeverArmUp");
        }
        if (State["roomWestPokerTaken"] == "true") {
            Hide("Areas/Poker");
            Hide("Sprites/Poker");
        }
        if (State["roomWestFireLit"] == "true") {
            // On re-entry a lit fire counts as finished melting, so the jug can be taken at once
            // and the frozen sprite is not shown.
            State["roomWestJugMelted"] = "true";
            Hide("Sprites/FireShadow");
            Hide("Sprites/FireShadowBack");
            Hide("Sprites/JugFrozen");
            startFire();
        } else {
            Hide("Sprites/Fire");
            Hide("Sprites/FireLight");
        }
        if (State["roomWestJugTaken"] == "true") {
            Hide("Areas/Jug");
            Hide("Sprites/JugMelted");
        }
    }

    private void startFire()
    {
        GetNode<AnimatedSprite2D>("Sprites/Fire").Play("blaze");
        AudioEngine.PlaySound(Sound.FireCrackle, 0, true, true);
    }

    private void meltWater()
    {
        // The tween is made on the SceneTree rather than bound to this node; it fades the sprite's
        // self_modulate to transparent over 4 seconds with cubic ease-in, and the callback runs
        // after the fade.
        var tween = GetTree().CreateTween();
        tween.SetEase(Tween.EaseType.In);
        tween.SetTrans(Tween.TransitionType.Cubic);
        tween.TweenProperty(GetNode("Sprites/JugFrozen"), "self_modulate", new Color(0, 0, 0, 0), 4);
        tween.TweenCallback(Callable.From(() => State["roomWestJugMelted"] = "true"));
    }
}

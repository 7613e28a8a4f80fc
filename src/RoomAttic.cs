/*
 * Sets up the attic puzzle room. Its flags are stored as the strings "true" and "false" in the
 * shared State. InitState registers handlers for the matches, the banner on the window, the key on
 * the box and the bulb on the lamp, and each handler changes a flag and swaps which areas and
 * sprites are visible. It then reads the flags to set visibility, so coming back to the room shows
 * the progress already made. The UV glow and the two wall digits appear only once the window is
 * covered and the lamp is fixed. Whichever of those two actions comes last reveals them.
 */
using Godot;

public partial class RoomAttic : RoomBase
{
    public override void _Ready()
    {
        ConnectRoomChange("Areas/MoveDown", "RoomSouth", AudioEngine.Sound.LadderClimb);
    }
    
    protected override void SetDefaults()
    {
        // Every check below compares against the exact strings "true" and "false", so these
        // defaults must use the same spelling.
        State.Ensure("roomAtticWindowCovered", "false");
        State.Ensure("roomAtticBoxOpened", "false");
        State.Ensure("roomAtticMatchesTaken", "false");
        State.Ensure("roomAtticLampFixed", "false");
    }

    protected override void InitState()
    {
        OnEmptyText("Areas/Box", "It's locked");

        OnEmptyUse("Areas/Matches", () =>
        {
            Inventory.AddItem(Item.Id.Matches);
            // Setting this flag keeps the matches hidden when InitState runs again.
            State["roomAtticMatchesTaken"] = "true";
            Hide("Areas/Matches");
            Hide("Sprites/Matches");
        });

        OnItemUse(Item.Id.Banner, "Areas/Window", () =>
        {
            State["roomAtticWindowCovered"] = "true";
            Inventory.ConsumeActiveItem();
            Hide("Areas/Window");
            Hide("Sprites/LightBeam");
            Hide("Sprites/LightBeamFloor");
            Show("Sprites/Curtain");
            Show("Sprites/Dark");
            AudioEngine.PlaySound(AudioEngine.Sound.ClothPlace);

            // The lamp may already be fixed, and then covering the window completes the reveal.
            // The bulb handler below checks the same thing the other way round.
            if (State["roomAtticLampFixed"] == "true")
            {
                Show("Sprites/UvGlow");
                Show("Sprites/Digit1");
                Show("Sprites/Digit2");
                Show("Sprites/Splat");
            }
        });

        OnItemUse(Item.Id.Key1, "Areas/Box", () =>
        {
            State["roomAtticBoxOpened"] = "true";
            Inventory.ConsumeActiveItem();
            Hide("Areas/Box");
            Hide("Sprites/BoxClosed");
            Show("Areas/Matches");
            Show("Sprites/Matches");
            Show("Sprites/BoxOpen");
            AudioEngine.PlaySound(AudioEngine.Sound.BoxOpen);
        });

        OnItemUse(Item.Id.Bulb, "Areas/Lamp", () =>
        {
            State["roomAtticLampFixed"] = "true";
            Inventory.ConsumeActiveItem();
            Hide("Areas/Lamp");
            Show("Sprites/Bulb");
            AudioEngine.PlaySound(AudioEngine.Sound.BulbSqueak);

            if (State["roomAtticWindowCovered"] == "true")
            {
                Show("Sprites/UvGlow");
                Show("Sprites/Digit1");
                Show("Sprites/Digit2");
                Show("Sprites/Splat");
            }
        });

        // Each branch hides the nodes that don't match the stored flag, so the room looks the way
        // the handlers above left it.
        if (State["roomAtticWindowCovered"] == "false")
        {
            Hide("Sprites/Curtain");
            Hide("Sprites/Dark");
        }
        else
        {
            Hide("Areas/Window");
            Hide("Sprites/LightBeam");
            Hide("Sprites/LightBeamFloor");
        }

        // The reveal stays hidden unless both flags are "true".
        if (State["roomAtticWindowCovered"] == "false" || State["roomAtticLampFixed"] == "false")
        {
            Hide("Sprites/UvGlow");
            Hide("Sprites/Digit1");
            Hide("Sprites/Digit2");
            Hide("Sprites/Splat");
        }

        if (State["roomAtticBoxOpened"] == "false")
        {
            Hide("Areas/Matches");
            Hide("Sprites/Matches");
            Hide("Sprites/BoxOpen");
        }
        else
        {
            Hide("Areas/Box");
            Hide("Sprites/BoxClosed");
        }

        if (State["roomAtticBoxOpened"] == "false" || State["roomAtticMatchesTaken"] == "true")
        {
            Hide("Areas/Matches");
            Hide("Sprites/Matches");
        }

        if (State["roomAtticLampFixed"] == "true") Hide("Areas/Lamp");
        else Hide("Sprites/Bulb");

        setWallCode();
    }

    /// <summary>
    /// Turns the first two characters of "roomEastCorrectSafeCode" into frame indexes by
    /// subtracting '0'. For example, "47" gives frames 4 and 7. The code must have at least two
    /// characters, and each must be a digit that has a matching frame in the sprites.
    /// </summary>
    private void setWallCode()
    {
        var safeCode = State["roomEastCorrectSafeCode"];
        var digit1 = safeCode[0] - '0';
        var digit2 = safeCode[1] - '0';
        GetNode<AnimatedSprite2D>("Sprites/Digit1").SetFrame(digit1);
        GetNode<AnimatedSprite2D>("Sprites/Digit2").SetFrame(digit2);
    }
}

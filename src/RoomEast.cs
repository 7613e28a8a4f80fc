/*
 * Sets up the east room. _Ready starts the crystal animation and wires the exits. InitState, run
 * from Initialize, registers the banner and bar pickups and restores visibility from string flags
 * in State. Taking the banner reveals the banner bar and the safe area, which stay hidden until
 * then. The safe's digit sprites show the stored code.
 */
using Godot;

public partial class RoomEast : RoomBase
{
    private AnimationPlayer _player;

    public override void _Ready()
    {
        // Start states
        _player = GetNode<AnimationPlayer>("AnimationPlayer");
        _player.Play("crystalHover");

        ConnectRoomChange("Areas/MoveLeft", "RoomNorth");
        ConnectRoomChange("Areas/MoveRight", "RoomSouth");
        ConnectRoomChange("Areas/MoveDown", "RoomFloor");
        // The desk and safe close-ups open with no sound, unlike the three exits above.
        ConnectRoomChange("Areas/Desk", "RoomEastDesk", AudioEngine.Sound.None);
        ConnectRoomChange("Areas/Safe", "RoomEastSafe", AudioEngine.Sound.None);

        GetNode<AnimatedSprite2D>("Sprites/Digits/Digit1").SetFrame(1);
        GetNode<AnimatedSprite2D>("Sprites/Digits/Digit2").SetFrame(2);
        GetNode<AnimatedSprite2D>("Sprites/Digits/Digit3").SetFrame(3);
        GetNode<AnimatedSprite2D>("Sprites/Digits/Digit4").SetFrame(4);
    }

    /// <summary>
    /// Every flag is a string. Later checks compare against "true", so any other value counts as
    /// false.
    /// </summary>
    protected override void SetDefaults()
    {
        State.Ensure("roomEastBannerTaken", "false");
        State.Ensure("roomEastBannerBarTaken", "false");
        State.Ensure("roomEastDeskBulbTaken", "false");
        State.Ensure("roomEastDeskKeyTaken", "false");
        State.Ensure("roomEastSafeCode", "0000");
        State.Ensure("roomEastSafeOpen", "false");
        State.Ensure("roomEastSafeCrystalTaken", "false");
    }

    protected override void InitState()
    {
        // === Register callbacks based on state

        // Banner
        OnEmptyUse("Areas/Banner", () =>
         {
             Inventory.AddItem(Item.Id.Banner);
             State["roomEastBannerTaken"] = "true";
             Hide("Areas/Banner");
             Hide("Sprites/Banner");
             // The bar and the safe become clickable only once the banner is gone. This matches
             // the hidden start state set below.
             Show("Areas/BannerBar");
             Show("Areas/Safe");
         });
        // Banner bar
        OnEmptyUse("Areas/BannerBar", () =>
        {
            Inventory.AddItem(Item.Id.BannerBar);
            State["roomEastBannerBarTaken"] = "true";
            Hide("Areas/BannerBar");
            Hide("Sprites/BannerBar");
        });

        // Set initial state
        if (State["roomEastBannerTaken"] == "true")
        {
            Hide("Areas/Banner");
            Hide("Sprites/Banner");
        }
        else
        {
            Hide("Areas/BannerBar");
            Hide("Areas/Safe");
        }
        if (State["roomEastBannerBarTaken"] == "true")
        {
            Hide("Areas/BannerBar");
            Hide("Sprites/BannerBar");
        }
        if (State["roomEastDeskBulbTaken"] == "true")
        {
            Hide("Sprites/Bulb");
        }
        if (State["roomEastDeskKeyTaken"] == "true")
        {
            Hide("Sprites/Key");
        }
        // An open safe hides both the closed door and the digit display, and a closed safe hides
        // the open sprite, so exactly one door sprite shows.
        if (State["roomEastSafeOpen"] == "true")
        {
            Hide("Sprites/SafeClosed");
            Hide("Sprites/Digits");
        }
        else
        {
            Hide("Sprites/SafeOpen");
        }
        if (State["roomEastSafeCrystalTaken"] == "true")
        {
            Hide("Sprites/Crystal");
        }
        setSafeDigit(1);
        setSafeDigit(2);
        setSafeDigit(3);
        setSafeDigit(4);
    }


    /// <summary>
    /// digit is 1-based, and the code needs at least four digit characters. For example, with
    /// "3721", digit 2 reads '7' - '0' = 7, so Digit2 shows frame 7. The default "0000" shows frame
    /// 0 on all four.
    /// </summary>
    private void setSafeDigit(int digit)
    {
        int value = State["roomEastSafeCode"][digit - 1] - '0';
        GetNode<AnimatedSprite2D>($"Sprites/Digits/Digit{digit}").SetFrame(value);
    }
}

/*
 * One test a job: each boots Main on the stand-in engine and plays through the start's own
 * Session, reading what the screen shows. A later stage is reached through the calls the game
 * itself makes (Main.LoadRoom, Inventory.AddItem).
 */
using System.Linq;
using GodotStandIn;
using Xunit;

public class GameTests
{
	/// <summary>
	/// The wait matters because right after the click the room is still null; MenuHoverAndNewGame
	/// shows RoomNorth appearing only after half a second.
	/// </summary>
	private static Session newGame()
	{
		Session session = new();
		session.Run("click Menu/NewGame");
		session.Run("wait 0.5");
		return session;
	}

	/// <summary>
	/// Going through Session.Do makes any await inside LoadRoom resume on the tree's queue, and the
	/// returned screen is taken after the one frame Do runs.
	/// </summary>
	private static Screen enter(Session session, string room) => session.Do(() => session.Main.LoadRoom(room));

	private static Screen give(Session session, Item.Id item) => session.Do(() => session.Main.GetNode<Inventory>("Inventory").AddItem(item));

	/// <summary>
	/// The new item is taken to be listed last. Its entry, such as "Gold key 360", is cut at the
	/// last space, not the first, so names with spaces survive. The item is selected by that name,
	/// then the area is clicked.
	/// </summary>
	private static Screen use(Session session, Item.Id item, string area)
	{
		string shown = give(session, item).Inventory.Last();
		session.Run("item " + shown[..shown.LastIndexOf(' ')]);
		return session.Run("click " + area);
	}

	/// <summary>
	/// A shown AnimatedSprite2D leaf reads "path:frame", so "Sprites/Digit1:7" gives 7. Single
	/// throws when the sprite is hidden or absent, which fails the test instead of returning a
	/// number.
	/// </summary>
	private static int frame(Screen screen, string sprite) => int.Parse(screen.Nodes.Single(node => node.StartsWith(sprite + ":")).Split(':')[1]);

	[Fact]
	public void MenuHoverAndNewGame()
	{
		Session session = new();
		Screen screen = session.Run("hover Menu/NewGame");
		// The colour is Color.ToString of the label's font_color override, in lowercase hex, so it
		// compares as plain text.
		Assert.Contains("NewGame #ffffff", screen.Menu);
		Assert.Contains("Hover", screen.Sounds);
		Assert.Contains("NewGame #b0b0b0", session.Run("hover Menu/Quit").Menu);

		screen = session.Run("click Menu/NewGame");
		Assert.Null(screen.Menu);
		// The inventory is already shown, and empty, while the room is still loading.
		Assert.Empty(screen.Inventory);
		Assert.Null(screen.Room);
		Assert.Equal("RoomNorth", session.Run("wait 0.5").Room);
	}

	[Fact]
	public void CreditsRollAndBack()
	{
		Session session = new();
		string[] menu = { "Title", "NewGame", "Credits", "Quit" };
		Assert.Equal(new[] { "Back" }, session.Run("click Menu/Credits").Menu);
		// The full menu is expected back after one second of waiting, with no click on Back.
		Assert.Equal(menu, session.Run("wait 1").Menu);
		session.Run("click Menu/Credits");
		// While the credits show, NewGame is hidden, so Run answers with a note instead of
		// clicking it.
		Assert.Equal("Menu/NewGame is hidden", session.Run("click Menu/NewGame").Note);
		Assert.Equal(menu, session.Run("click Menu/Back").Menu);
	}

	[Fact]
	public void QuitEndsTheProgram()
	{
		Assert.True(new Session().Run("click Menu/Quit").Ended);
	}

	[Fact]
	public void ExitsLeadWhereTheySayAndRoomsKeepWhatWasDone()
	{
		Session session = newGame();
		// Each entry is an exit to click and the room it must lead to, starting from RoomNorth;
		// the walk comes back to RoomNorth at its end.
		string[] walk =
		{
			"MoveLeft RoomWest", "MoveDown RoomFloor", "MoveUp RoomNorth", "MoveRight RoomEast", "Desk RoomEastDesk",
			"MoveBack RoomEast", "MoveLeft RoomNorth", "DoorWindow RoomOutside", "MoveBack RoomNorth", "MoveRight RoomEast",
			"MoveRight RoomSouth", "MoveDown RoomFloor", "MoveUp RoomNorth", "MoveLeft RoomWest", "MoveLeft RoomSouth",
			"MoveLeft RoomEast", "MoveDown RoomFloor", "MoveUp RoomNorth", "MoveLeft RoomWest", "MoveRight RoomNorth",
		};
		foreach (string step in walk)
		{
			string[] words = step.Split(' ');
			Assert.Equal(words[1], session.Run("click Areas/" + words[0]).Room);
		}

		session.Run("click Areas/MoveRight");
		session.Run("click Areas/Banner");
		Assert.Equal("RoomEastSafe", session.Run("click Areas/Safe").Room);
		Assert.Equal("RoomEast", session.Run("click Areas/MoveDown").Room);
		session.Run("click Areas/MoveLeft");
		// On re-entry the room's defaults run again, but GameState.Ensure leaves keys that are
		// already set, so the taken Banner stays gone and the Safe stays shown.
		Screen screen = session.Run("click Areas/MoveRight");
		Assert.DoesNotContain("Areas/Banner", screen.Nodes);
		Assert.Contains("Areas/Safe", screen.Nodes);
		Assert.Single(screen.Inventory);

		session.Run("click Areas/MoveRight");
		session.Run("click Areas/TV");
		// Two seconds are waited before checking, because the test expects TvStatic to be playing
		// after that time.
		Assert.Contains("TvStatic", session.Run("wait 2").Playing);
		// Leaving the room must stop the static; the same is checked for FireCrackle just below.
		Assert.DoesNotContain("TvStatic", session.Run("click Areas/MoveRight").Playing);
		Assert.Contains("FireCrackle", use(session, Item.Id.Matches, "Areas/Logs").Playing);
		Assert.DoesNotContain("FireCrackle", session.Run("click Areas/MoveLeft").Playing);
	}

	[Fact]
	public void InventoryHoldsSwitchesDropsConsumesAndShowsNames()
	{
		Session session = newGame();
		give(session, Item.Id.Knife);
		give(session, Item.Id.Key1);
		// Slots are 100 apart and centred on 360: n items sit at 360 + 100 × (i − (n − 1) / 2).
		// With three items that gives 260, 360 and 460.
		Assert.Equal(new[] { "Knife 260", "Gold key 360", "UV bulb 460" }, give(session, Item.Id.Bulb).Inventory);
		Assert.Equal("Gold key 360 held", session.Run("item Gold key").Inventory[1]);
		// Selecting another item moves the hold to it; selecting the held item again, next, drops
		// the hold.
		Assert.Equal(new[] { "Knife 260 held", "Gold key 360", "UV bulb 460" }, session.Run("item Knife").Inventory);
		Assert.DoesNotContain(session.Run("item Knife").Inventory, item => item.EndsWith("held"));

		session.Run("item Knife");
		// The Knife is used up on the Stitch. The two items left move to 310 and 410 by the same
		// centring rule.
		Assert.Equal(new[] { "Gold key 310", "UV bulb 410" }, session.Run("click Areas/Stitch").Inventory);
		// Item2 is still expected to be the Gold key's node after the Knife's node has gone.
		Assert.Equal("Gold key", session.Run("hover Inventory/Items/Item2/Hitbox").ShownName);
		Assert.Null(session.Run("hover Areas/Door").ShownName);

		Assert.Equal("It won't open", session.Run("click Areas/Door").Message);
		// The message is expected to be cleared within one second.
		Assert.Null(session.Run("wait 1").Message);
	}

	[Fact]
	public void EastRoomAndDesk()
	{
		Session session = newGame();
		session.Run("click Areas/MoveRight");
		// The Safe stays hidden until the Banner has been taken.
		Assert.Equal("Areas/Safe is hidden", session.Run("click Areas/Safe").Note);
		Screen screen = session.Run("click Areas/Banner");
		Assert.Equal(new[] { "Green banner 360" }, screen.Inventory);
		Assert.Contains("Areas/BannerBar", screen.Nodes);
		Assert.Contains("Areas/Safe", screen.Nodes);
		Assert.Contains("Wooden stick 410", session.Run("click Areas/BannerBar").Inventory);

		session.Run("click Areas/Desk");
		session.Run("click Areas/Key");
		// With four items the centring gives 210 to 510. The fifth, the Knife, lands at 560.
		Assert.Equal(new[] { "Green banner 210", "Wooden stick 310", "Gold key 410", "UV bulb 510" }, session.Run("click Areas/Bulb").Inventory);
		Assert.Equal("Areas/Knife is hidden", session.Run("click Areas/Knife").Note);
		Assert.Contains("DrawerOpen", session.Run("click Areas/ClosedDrawer").Sounds);
		// Opening the drawer does not show the Knife straight away. It only becomes clickable
		// after a further second.
		Assert.Equal("Areas/Knife is hidden", session.Run("click Areas/Knife").Note);
		session.Run("wait 1");
		Assert.Contains("Knife 560", session.Run("click Areas/Knife").Inventory);
	}

	[Fact]
	public void SafeOpensWithTheCodeFromTheAtticAndTheTv()
	{
		Session session = newGame();
		enter(session, "RoomAttic");
		use(session, Item.Id.Banner, "Areas/Window");
		Screen attic = use(session, Item.Id.Bulb, "Areas/Lamp");
		Screen south = enter(session, "RoomSouth");
		// The attic's two digits and the TV's two digits together make the safe's four-digit code,
		// read from the sprites' frames.
		int[] code = { frame(attic, "Sprites/Digit1"), frame(attic, "Sprites/Digit2"), frame(south, "Sprites/TvDigit1"), frame(south, "Sprites/TvDigit2") };

		enter(session, "RoomEast");
		session.Run("click Areas/Banner");
		session.Run("click Areas/Safe");
		// Decrementing from 0 wraps to 9 and incrementing wraps back to 0. Digit1 therefore ends
		// at 0, like the other digits, which the loop below relies on.
		Assert.Equal(9, frame(session.Run("click Areas/Buttons/DecDigit1"), "Sprites/Digits/Digit1"));
		Assert.Equal(0, frame(session.Run("click Areas/Buttons/IncDigit1"), "Sprites/Digits/Digit1"));
		Assert.Contains("SafeLatched", session.Run("click Areas/Handle").Sounds);
		// With a wrong code the handle only latches and stays on screen.
		Assert.Contains("Areas/Handle", session.Run("wait 2").Nodes);

		for (int digit = 1; digit <= 4; digit++)
		{
			// Each digit starts at 0, so code[d − 1] increments set digit d. For example, a code
			// digit of 7 takes seven clicks.
			for (int i = 0; i < code[digit - 1]; i++) session.Run($"click Areas/Buttons/IncDigit{digit}");
		}
		Assert.Contains("SafeUnlatch", session.Run("click Areas/Handle").Sounds);
		Screen screen = session.Run("wait 1.5");
		Assert.Contains("Sprites/DoorOpen", screen.Nodes);
		Assert.DoesNotContain("Areas/Handle", screen.Nodes);
		Assert.Contains("Energy crystal 410", session.Run("click Areas/Crystal").Inventory);
	}

	[Fact]
	public void AtticBoxMatchesAndDigitsInEitherOrder()
	{
		foreach (bool bannerFirst in new[] { true, false })
		{
			Session session = newGame();
			enter(session, "RoomAttic");
			Assert.Equal("It's locked", session.Run("click Areas/Box").Message);
			Assert.Contains("Sprites/BoxOpen", use(session, Item.Id.Key1, "Areas/Box").Nodes);
			Assert.Equal(new[] { "Matches 360" }, session.Run("click Areas/Matches").Inventory);

			Screen screen = bannerFirst ? use(session, Item.Id.Banner, "Areas/Window") : use(session, Item.Id.Bulb, "Areas/Lamp");
			// One of the two lights alone shows no digit. The digits and the UV glow appear once
			// both banner and bulb are in place, in either order.
			Assert.DoesNotContain(screen.Nodes, node => node.StartsWith("Sprites/Digit1"));
			screen = bannerFirst ? use(session, Item.Id.Bulb, "Areas/Lamp") : use(session, Item.Id.Banner, "Areas/Window");
			Assert.InRange(frame(screen, "Sprites/Digit1"), 1, 9);
			Assert.Contains("Sprites/UvGlow", screen.Nodes);
		}
	}

	[Fact]
	public void WestLeverPokerFireAndJug()
	{
		Session session = newGame();
		session.Run("click Areas/MoveLeft");
		Assert.Contains("Sprites/LeverArmDown", session.Run("click Areas/LeverArm").Nodes);
		Assert.Equal(new[] { "Fire poker 360" }, session.Run("click Areas/Poker").Inventory);
		Assert.Equal("It's frozen to the mantel...", session.Run("click Areas/Jug").Message);

		Screen screen = use(session, Item.Id.Matches, "Areas/Logs");
		Assert.Contains("Sprites/Fire:0", screen.Nodes);
		Assert.Contains("FireStart", screen.Sounds);
		// Counting the click's own frame, the Jug is clicked about 235 frames (3.92 s) after the
		// fire starts and then about 247 frames (4.12 s) after. The thaw is therefore pinned
		// between those times.
		session.Run("wait 3.9");
		Assert.Single(session.Run("click Areas/Jug").Inventory);
		session.Run("wait 0.2");
		Assert.Contains("Jug of water 410", session.Run("click Areas/Jug").Inventory);
		Assert.Contains("Areas/Ladder", session.Run("click Areas/MoveLeft").Nodes);
	}

	[Fact]
	public void FloorDrainAndKey()
	{
		Session session = newGame();
		session.Run("click Areas/MoveDown");
		Assert.Equal("Areas/Key is hidden", session.Run("click Areas/Key").Note);
		Assert.Equal("The drain is too small to reach through", session.Run("click Areas/Drain").Message);
		Assert.Contains("WaterPour", use(session, Item.Id.WaterJug, "Areas/Drain").Sounds);
		Assert.Equal(new[] { "Rust red key 360" }, session.Run("click Areas/Key").Inventory);
	}

	[Fact]
	public void SouthLadderAndTv()
	{
		foreach (bool stickFirst in new[] { true, false })
		{
			Session session = newGame();
			session.Run("click Areas/MoveLeft");
			session.Run("click Areas/LeverArm");
			session.Run("click Areas/MoveLeft");
			Assert.Equal("The rungs are missing", session.Run("click Areas/Ladder").Message);
			// The rung items are given, not picked up, and each order is tried. One rung still
			// leaves the ladder unclimbable, so the click keeps the player in RoomSouth.
			use(session, stickFirst ? Item.Id.BannerBar : Item.Id.Poker, "Areas/Ladder");
			Assert.Equal("RoomSouth", session.Run("click Areas/Ladder").Room);
			Assert.Contains("Sprites/LadderRung2", use(session, stickFirst ? Item.Id.Poker : Item.Id.BannerBar, "Areas/Ladder").Nodes);
			Assert.Equal("RoomAttic", session.Run("click Areas/Ladder").Room);
			Assert.Equal("RoomSouth", session.Run("click Areas/MoveDown").Room);
		}

		Session tv = newGame();
		enter(tv, "RoomSouth");
		Screen screen = tv.Run("click Areas/TV");
		Assert.DoesNotContain("Sprites/TvOff", screen.Nodes);
		Assert.Contains("TvStatic", screen.Playing);
		// A second click turns the TV off and stops the static; the third click turns it on again
		// before the wires are used.
		screen = tv.Run("click Areas/TV");
		Assert.Contains("Sprites/TvOff", screen.Nodes);
		Assert.DoesNotContain("TvStatic", screen.Playing);
		tv.Run("click Areas/TV");
		screen = use(tv, Item.Id.Wires, "Areas/TV");
		Assert.DoesNotContain("Sprites/TvStatic:0", screen.Nodes);
		Assert.DoesNotContain("TvStatic", screen.Playing);
		Assert.Contains("Sprites/TvAntenna", screen.Nodes);
		Assert.InRange(frame(screen, "Sprites/TvDigit2"), 1, 9);
	}

	[Fact]
	public void NorthStitchRideDoorAndEnding()
	{
		Session session = newGame();
		Screen screen = session.Run("click Areas/Door");
		Assert.Equal("It won't open", screen.Message);
		Assert.Contains("DoorLocked", screen.Sounds);
		Assert.Contains("Sprites/Wires", use(session, Item.Id.Knife, "Areas/Stitch").Nodes);
		screen = session.Run("click Areas/Stitch");
		Assert.Equal(new[] { "Loose wires 360" }, screen.Inventory);
		Assert.DoesNotContain("Sprites/Wires", screen.Nodes);

		Assert.Contains("PowerOn", use(session, Item.Id.Crystal, "Areas/ControlPanel").Sounds);
		// After the crystal powers the panel, the room is shaken off its rest position at the
		// four-second mark and back at rest three seconds later.
		Assert.NotEqual(default, session.Run("wait 4").RoomPosition);
		screen = session.Run("wait 3");
		Assert.Equal(default, screen.RoomPosition);
		Assert.Contains("Sprites/StatusOn", screen.Nodes);
		Assert.DoesNotContain("Areas/DoorWindow", screen.Nodes);
		Assert.Contains("Areas/Lock", session.Run("click Areas/Door").Nodes);

		Assert.Contains("BrickUnlock", use(session, Item.Id.Key2, "Areas/Lock").Sounds);
		screen = session.Run("wait 8");
		// The ending returns to the menu with all five labels, Back included. No room or inventory
		// is shown at that point.
		Assert.Equal(new[] { "Title", "NewGame", "Credits", "Quit", "Back" }, screen.Menu);
		Assert.Null(screen.Room);
		Assert.Null(screen.Inventory);

		session.Run("click Menu/NewGame");
		screen = session.Run("wait 0.5");
		// A new game after the ending starts from a fresh state: the inventory is empty, the
		// DoorWindow is back and the door is locked again.
		Assert.Empty(screen.Inventory);
		Assert.Contains("Areas/DoorWindow", screen.Nodes);
		Assert.Equal("It won't open", session.Run("click Areas/Door").Message);
	}

	[Fact]
	public void MusicStartsLateAndStopsAtTheFinalScene()
	{
		Assert.Contains("MenuBackground", new Session().Run("wait 3").Playing);

		Session session = new();
		session.Run("wait 2");
		session.Run("click Menu/NewGame");
		Assert.DoesNotContain("MenuBackground", session.Run("wait 14").Sounds);
		Assert.Contains("Background1", session.Run("wait 1").Sounds);
		session.Run("wait 2");
		use(session, Item.Id.Crystal, "Areas/ControlPanel");
		// Forty seconds is long enough that a still-looping Background1 would have restarted many
		// times.
		Assert.DoesNotContain("Background1", session.Run("wait 40").Sounds);
	}
}

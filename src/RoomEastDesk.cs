/*
 * Runs the desk close-up. Clicking the key, bulb or knife adds it to the inventory, sets its taken
 * flag in State and hides its area and sprite. The drawer toggles between two click areas. Each
 * area reappears only when the AnimationPlayer reports that its animation has finished. The stored
 * "true"/"false" flags are applied last, so items already taken stay hidden.
 */
using static AudioEngine;
using Godot;

public partial class RoomEastDesk : RoomBase
{
	private AnimationPlayer _player;

	public override void _Ready()
	{
		_player = GetNode<AnimationPlayer>("AnimationPlayer");
		ConnectRoomChange("Areas/MoveBack", "RoomEast");
	}

	protected override void SetDefaults()
	{
		State.Ensure("roomEastDeskKeyTaken", "false");
		State.Ensure("roomEastDeskBulbTaken", "false");
		State.Ensure("roomEastDeskKnifeTaken", "false");
	}

	protected override void InitState()
	{
		// Knife is hidden until the drawer is opened, or already taken
		Hide("Areas/Knife");

		OnEmptyUse("Areas/Key", () =>
		{
			Inventory.AddItem(Item.Id.Key1);
			State["roomEastDeskKeyTaken"] = "true";
			Hide("Areas/Key");
			Hide("Sprites/Key");
		});

		OnEmptyUse("Areas/Bulb", () =>
		{
			Inventory.AddItem(Item.Id.Bulb);
			State["roomEastDeskBulbTaken"] = "true";
			Hide("Areas/Bulb");
			Hide("Sprites/Bulb");
		});

		OnEmptyUse("Areas/Knife", () =>
		{
			Inventory.AddItem(Item.Id.Knife);
			State["roomEastDeskKnifeTaken"] = "true";
			Hide("Areas/Knife");
			Hide("Sprites/Drawer/Knife");
		});

		OnEmptyUse("Areas/ClosedDrawer", async () =>
		{
			// The closed area is hidden before playing, so it cannot be clicked again while the
			// drawer is moving.
			Hide("Areas/ClosedDrawer");
			_player.Play("openDrawer");
			AudioEngine.PlaySound(Sound.DrawerOpen);

			if (State["roomEastDeskKnifeTaken"] == "false")
			{
				// Waiting for the finish keeps the knife unclickable until the drawer has fully
				// slid open.
				await ToSignal(_player, AnimationPlayer.SignalName.AnimationFinished);
				Show("Areas/Knife");
			}
		});

		OnEmptyUse("Areas/OpenDrawer", () =>
		{
			Hide("Areas/OpenDrawer");
			// The knife area goes at once, so it cannot be picked from a drawer that is closing.
			Hide("Areas/Knife");
			_player.Play("closeDrawer");
			AudioEngine.PlaySound(Sound.DrawerOpen);
		});

		// Drawer starts closed
		Hide("Areas/OpenDrawer");

		// Only the finished animation's name decides which drawer area comes back.
		_player.AnimationFinished += (StringName name) =>
		{
			if (name == "openDrawer")
			{
				Show("Areas/OpenDrawer");
			}
			else if (name == "closeDrawer")
			{
				Show("Areas/ClosedDrawer");
			}
		};

		if (State["roomEastDeskKeyTaken"] == "true")
		{
			Hide("Areas/Key");
			Hide("Sprites/Key");
		}

		if (State["roomEastDeskBulbTaken"] == "true")
		{
			Hide("Areas/Bulb");
			Hide("Sprites/Bulb");
		}

		if (State["roomEastDeskKnifeTaken"] == "true")
		{
			Hide("Areas/Knife");
			Hide("Sprites/Drawer/Knife");
		}
	}
}

/*
 * Runs the floor close-up. Using the water jug on the drain consumes it, stores the filled flag,
 * plays the water-raising animation and reveals the key. Taking the key stores its own flag.
 */
using static AudioEngine;
using Godot;

public partial class RoomFloor : RoomBase
{
	private AnimationPlayer _player;

	public override void _Ready()
	{
		_player = GetNode<AnimationPlayer>("AnimationPlayer");
		ConnectRoomChange("Areas/MoveUp", "RoomNorth", Sound.RoomChange);
	}

	protected override void SetDefaults()
	{
		State.Ensure("roomFloorDrainFilled", "false");
		State.Ensure("roomFloorKeyTaken", "false");
	}

	protected override void InitState()
	{
		OnEmptyText("Areas/Drain", "The drain is too small to reach through");

		OnEmptyUse("Areas/Key", () =>
		{
			Inventory.AddItem(Item.Id.Key2);
			State["roomFloorKeyTaken"] = "true";
			Hide("Areas/Key");
			Hide("Sprites/Key");
		});

		OnItemUse(Item.Id.WaterJug, "Areas/Drain", () =>
		{
			State["roomFloorDrainFilled"] = "true";
			Inventory.ConsumeActiveItem();
			Hide("Areas/Drain");
			Show("Areas/Key");
			raiseWaterLevel();
		});

		if (State["roomFloorDrainFilled"] == "true")
		{
			Hide("Areas/Drain");
			_player.Play("raiseWater");
			// Seeking to the animation's end with an immediate update shows the raised water at
			// once when returning to an already filled drain.
			_player.Seek(_player.CurrentAnimationLength, true);
		}
		else
		{
			// The key stays unreachable until the drain is filled.
			Hide("Areas/Key");
		}

		if (State["roomFloorKeyTaken"] == "true")
		{
			Hide("Areas/Key");
			Hide("Sprites/Key");
		}
	}

	private void raiseWaterLevel()
	{
		_player.Play("raiseWater");
		AudioEngine.PlaySound(Sound.WaterPour);
	}
}

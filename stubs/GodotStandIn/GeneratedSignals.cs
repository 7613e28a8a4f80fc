/*
 * Stands in for what Godot's source generator writes for the game's [Signal] delegates: the
 * event of that name and its SignalName entry.
 */
using Godot;

public partial class Menu
{
	public new class SignalName : Node2D.SignalName
	{
		public static readonly StringName StartGame = "StartGame";
	}

	public event StartGameEventHandler StartGame;
}

public partial class RoomBase
{
	public new class SignalName : Node2D.SignalName
	{
		public static readonly StringName RoomChange = "RoomChange";
		public static readonly StringName StartFinalScene = "StartFinalScene";
		public static readonly StringName EndGame = "EndGame";
	}

	public event RoomChangeEventHandler RoomChange;
	public event StartFinalSceneEventHandler StartFinalScene;
	public event EndGameEventHandler EndGame;
}

public partial class ClickableArea
{
	public new class SignalName : Area2D.SignalName
	{
		public static readonly StringName Clicked = "Clicked";
	}

	public event ClickedEventHandler Clicked;
}

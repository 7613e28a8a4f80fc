/*
 * An area that raises Clicked when a mouse button is pressed on it, and shows the pointing hand
 * while the mouse is over it.
 */
using Godot;

public partial class ClickableArea : Area2D
{
	[Signal] public delegate void ClickedEventHandler();

	public override void _Ready()
	{
		MouseEntered += () => Input.SetDefaultCursorShape(Input.CursorShape.PointingHand);
		MouseExited += () => Input.SetDefaultCursorShape(Input.CursorShape.Arrow);
	}

	public override void _InputEvent(Viewport viewport, InputEvent @event, int shapeIdx)
	{
		// Only the press is matched, as on the menu's labels; any mouse button counts.
		if (@event is InputEventMouseButton { Pressed: true }) EmitSignal(SignalName.Clicked);
	}
}

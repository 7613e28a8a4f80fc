/*
 * Only leads back: MoveBack returns to RoomNorth with no sound.
 */
using Godot;
using static AudioEngine;

public partial class RoomOutside : RoomBase
{
    public override void _Ready()
    {
        ConnectRoomChange("Areas/MoveBack", "RoomNorth", Sound.None);
    }
}

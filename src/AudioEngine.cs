/*
 * Plays the game's sounds. Its scene holds one AudioStreamPlayer child per Sound, named after it.
 * A looping sound starts again each time it finishes, until StopSound; sounds played with
 * stopOnRoomChange are stopped by OnRoomChange.
 */
using System;
using System.Collections.Generic;
using Godot;

public partial class AudioEngine : Node
{
	public enum Sound
	{
		None,
		AntennaPlace,
		Background1,
		Beep,
		Birdsong,
		BoxOpen,
		BrickUnlock,
		BulbSqueak,
		ClothPlace,
		Ding,
		DoorLocked,
		DoorOpen2,
		DoorScrape,
		DrawerOpen,
		ElevatorMove,
		FireCrackle,
		FireStart,
		FrameDrop,
		GainItem,
		Hover,
		LadderClimb,
		LadderThud,
		MenuBackground,
		PaperTear,
		PowerOn,
		RoomChange,
		SafeLatched,
		SafeOpen,
		SafeUnlatch,
		Transition,
		TvStatic,
		WaterPour,
		WoodHit,
	}

	private readonly HashSet<Sound> _looping = new();
	private readonly HashSet<Sound> _stopOnRoomChange = new();

	public override void _Ready()
	{
		foreach (Sound sound in Enum.GetValues<Sound>())
		{
			if (sound == Sound.None) continue;
			AudioStreamPlayer player = getPlayer(sound);
			player.Finished += () =>
			{
				if (_looping.Contains(sound)) player.Play();
			};
		}
	}

	/// <summary>
	/// Returns what awaits the end of this play; a looping sound's awaiter completes at its first
	/// end.
	/// </summary>
	public SignalAwaiter PlaySound(Sound sound, float fromPosition = 0, bool loop = false, bool stopOnRoomChange = false)
	{
		AudioStreamPlayer player = getPlayer(sound);
		if (loop) _looping.Add(sound);
		if (stopOnRoomChange) _stopOnRoomChange.Add(sound);
		player.Play(fromPosition);
		return ToSignal(player, AudioStreamPlayer.SignalName.Finished);
	}

	public void StopSound(Sound sound)
	{
		_looping.Remove(sound);
		getPlayer(sound).Stop();
	}

	public void OnRoomChange()
	{
		foreach (Sound sound in _stopOnRoomChange)
		{
			StopSound(sound);
		}
		_stopOnRoomChange.Clear();
	}

	private AudioStreamPlayer getPlayer(Sound sound)
	{
		return GetNode<AudioStreamPlayer>(sound.ToString());
	}
}

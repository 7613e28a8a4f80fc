/*
 * Runs the game's lifecycle in Godot: the menu's StartGame event creates a fresh GameState with a
 * random safe code and loads the first room half a second later. Each room is built from a scene
 * file and given the shared state, inventory and audio engine. Its events swap rooms, stop the
 * music for the final scene, or return to the menu. Background music plays in async timer loops
 * that stop when these flags change.
 */
using System;
using Godot;

public partial class Main : Node2D
{
	private Node _roomContainer;
	private GameState _state;
	private AudioEngine _audioEngine;
	private Inventory _inventory;
	private Menu _menu;
	private RoomBase _currentRoom;
	private bool _gameStarted;
	private bool _onFinalScene;

	// Called when the node enters the scene tree for the first time.
	public override void _Ready()
	{
		_roomContainer = GetNode<Node2D>("CurrentRoom");
		_audioEngine = GetNode<AudioEngine>("AudioEngine");
		_inventory = GetNode<Inventory>("Inventory");
		_menu = GetNode<Menu>("Menu");
		_menu.Initialize(_audioEngine);
		manageMenuBackgroundSound();
		_menu.StartGame += StartGame;
	}

	/// <summary>
	/// Because this is async void, the menu is hidden at once and the room appears after the
	/// 0.5-second timer.
	/// </summary>
	public async void StartGame()
	{
		_state = new GameState();
		stateInit();
		_inventory.Initialize(_audioEngine);
		_audioEngine.StopSound(AudioEngine.Sound.MenuBackground);
		_audioEngine.PlaySound(AudioEngine.Sound.Transition);
		GetNode<ColorRect>("InventoryBackground").Visible = true;
		manageGameBackgroundSound();
		_menu.Visible = false;
		_gameStarted = true;
		await ToSignal(GetTree().CreateTimer(0.5f), Godot.Timer.SignalName.Timeout);
		LoadRoom("RoomNorth");
	}

	public void LoadRoom(string roomName)
	{
		if (_currentRoom != null) {
			// QueueFree only deletes the old room at the end of the frame, so it briefly exists
			// alongside the new one.
			_currentRoom.QueueFree();
		}
		PackedScene roomScene = GD.Load<PackedScene>("res://" + roomName + ".tscn");
		_currentRoom = roomScene.Instantiate<RoomBase>();
		_roomContainer.AddChild(_currentRoom);
		// Every room gets the same GameState object, so values set in one room stay visible in the
		// next until a new game starts.
		_currentRoom.Initialize(_state, _inventory, _audioEngine);
		_currentRoom.RoomChange += onRoomChange;
		_currentRoom.StartFinalScene += onFinalScene;
		_currentRoom.EndGame += onEndGame;
	}

	private void onRoomChange(string newRoomName)
	{
		_audioEngine.OnRoomChange();
		LoadRoom(newRoomName);
		Input.SetDefaultCursorShape(Input.CursorShape.Arrow);
	}

	private void stateInit()
	{
		Random rand = new Random();
		// Next(9) returns 0 to 8, so each digit is 1 to 9, giving codes such as "3917" with no
		// zero.
		int first = rand.Next(9) + 1;
		int second = rand.Next(9) + 1;
		int third = rand.Next(9) + 1;
		int fourth = rand.Next(9) + 1;
		_state["roomEastCorrectSafeCode"] = first.ToString() + second.ToString() + third.ToString() + fourth.ToString();
	}

	private async void manageMenuBackgroundSound()
	{
		await ToSignal(GetTree().CreateTimer(3), Godot.Timer.SignalName.Timeout);
		// The menu music starts only if no game began during the 3-second wait.
		if (!_gameStarted) {
			_audioEngine.PlaySound(AudioEngine.Sound.MenuBackground, 0, loop: true);
		}
	}

	private async void manageGameBackgroundSound()
	{
		// Keeping this game's state lets a loop from an earlier game stop once StartGame replaces
		// _state.
		GameState state = _state;
		_audioEngine.StopSound(AudioEngine.Sound.MenuBackground);
		await ToSignal(GetTree().CreateTimer(15), Godot.Timer.SignalName.Timeout);
		// The flags are read only between plays, so after the final scene starts, one more 30-second
		// wait can finish before the loop exits; a loop whose game has ended exits then too.
		while (!_onFinalScene && _gameStarted && state == _state) {
			await _audioEngine.PlaySound(AudioEngine.Sound.Background1);
			await ToSignal(GetTree().CreateTimer(30), Godot.Timer.SignalName.Timeout);
		}
	}

	private void onFinalScene()
	{
		_onFinalScene = true;
		_audioEngine.StopSound(AudioEngine.Sound.Background1);
	}

	private void onEndGame()
	{
		// This expects a room to be loaded when EndGame fires.
		_currentRoom.QueueFree();
		_currentRoom = null;
		_inventory.ClearItems();
		_menu.Visible = true;
		GetNode<ColorRect>("InventoryBackground").Visible = false;
		_gameStarted = false;
		_onFinalScene = false;
		manageMenuBackgroundSound();
	}
}

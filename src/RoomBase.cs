/*
 * Gives rooms a shared toolkit. Initialize stores the game state, inventory and audio engine, then
 * runs the SetDefaults and InitState hooks that subclasses override. The helper methods attach
 * handlers to the Clicked event of ClickableArea nodes. Those handlers read Inventory and
 * AudioEngine only when a click happens, so Initialize must run before the first click.
 */
using Godot;
using System;
using System.Threading.Tasks;

public partial class RoomBase : Node2D
{

    // === Signals ===
    [Signal]
    public delegate void RoomChangeEventHandler(string newRoomName);
    [Signal]
    public delegate void StartFinalSceneEventHandler();
    [Signal]
    public delegate void EndGameEventHandler();

    // === Protected ===
    protected GameState State;
    protected Inventory Inventory;
    protected AudioEngine AudioEngine;

    // === Methods ===

    protected virtual void SetDefaults() { }
    protected virtual void InitState() { }

    /// <summary>
    /// The fields are assigned before the hooks because both hooks use State. SetDefaults runs
    /// before InitState, so every key that InitState reads already has a value.
    /// </summary>
    public void Initialize(GameState state, Inventory inventory, AudioEngine audioEngine)
    {
        State = state;
        Inventory = inventory;
        AudioEngine = audioEngine;
        SetDefaults();
        InitState();
    }

    protected void Hide(string path)
    {
        GetNode<Node2D>(path).Visible = false;
    }

    protected void Show(string path)
    {
        GetNode<Node2D>(path).Visible = true;
    }

    /// <summary>
    /// The signal is emitted before the sound plays. Passing Sound.None makes the room switch
    /// silent.
    /// </summary>
    protected void ConnectRoomChange(string areaPath, string nextRoom, AudioEngine.Sound sound = AudioEngine.Sound.RoomChange)
    {
        GetNode<ClickableArea>(areaPath).Clicked += () =>
        {
            EmitSignal(SignalName.RoomChange, nextRoom);
            if (sound != AudioEngine.Sound.None)
                AudioEngine.PlaySound(sound);
        };
    }

    /// <summary>
    /// Each call adds one more handler, so a single area can react to several items and to an empty
    /// hand. With no active item the null-conditional yields null, which never equals itemId.
    /// </summary>
    protected void OnItemUse(Item.Id itemId, string areaPath, Action f)
    {
        GetNode<ClickableArea>(areaPath).Clicked += () =>
        {
            if (Inventory.ActiveItem?.ItemId == itemId)
            {
                f();
            }
        };
    }

    protected void OnEmptyUse(string areaPath, Action f)
    {
        GetNode<ClickableArea>(areaPath).Clicked += () =>
        {
            if (Inventory.ActiveItem == null)
            {
                f();
            }
        };
    }

    protected void ShowMessage(string message)
    {
        Inventory.DisplayMessage(message);
    }

    protected void OnItemText(Item.Id itemId, string areaPath, string message)
    {
        OnItemUse(itemId, areaPath, () => { ShowMessage(message); });
    }


    protected void OnEmptyText(String areaPath, String message)
    {
        OnEmptyUse(areaPath, () => { ShowMessage(message); });
    }


    /// <summary>
    /// Awaiting hands control back to the engine until a one-shot tree timer of time seconds fires.
    /// For example, await Sleep(0.5) resumes half a second later without blocking the frame.
    /// </summary>
    protected async Task Sleep(double time)
    {
        await ToSignal(GetTree().CreateTimer(time), Timer.SignalName.Timeout);
    }

}

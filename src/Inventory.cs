/*
 * Manages the player's held items as children of an "Items" node, lays them out in a centred row
 * and tracks at most one selected item. AddItem instantiates an Item scene, lays the row out again
 * and wires its hitbox click to OnItemClicked, which sets or clears ActiveItem. ConsumeActiveItem
 * removes the selected item and closes the gap. Initialize must run before AddItem with sound,
 * since it supplies the audio engine. DisplayMessage shows a centred timed label that the timer's
 * timeout empties.
 */
using Godot;
using System.Collections.Generic;

public partial class Inventory : Node2D
{
	public Item ActiveItem;
	public List<Item> items = new List<Item>();

	private Label _messageDisplay;
	private Timer _messageTimer;
	private AudioEngine _audioEngine;

	public override void _Ready()
	{
		_messageDisplay = GetNode<Label>("Message");
		_messageTimer = GetNode<Timer>("Message/Timer");
		_messageTimer.Timeout += clearMessage;
	}

	public void Initialize(AudioEngine audioEngine)
  {
    _audioEngine = audioEngine;
  	ClearItems(); // Prevents persistance from editor into game
  }

	public void ClearItems()
  {
    foreach (Node node in GetNode("Items").GetChildren())
    {
      node.QueueFree();
    }
  }

	public void AddItem(Item.Id itemId, bool withSound = true)
  {
    if (withSound) {
      _audioEngine.PlaySound(AudioEngine.Sound.GainItem);
    }

		PackedScene itemScene = GD.Load<PackedScene>("res://Item.tscn");
		Item item = itemScene.Instantiate<Item>();
    // The item joins the tree before Initialize so its _Ready has already fetched the label,
    // sprite and hitbox that Initialize uses.
    GetNode("Items").AddChild(item);
		item.Initialize(itemId);
    ArrangeItems();
		
		ClickableArea itemHitbox = item.GetNode<ClickableArea>("Hitbox");
		itemHitbox.Clicked += () => OnItemClicked(item);
  }

  public void ConsumeActiveItem()
  {
    // Requires a selected item. Detaching it first matters because QueueFree only frees at frame
    // end, so ArrangeItems would otherwise still count it.
    GetNode("Items").RemoveChild(ActiveItem);
    ActiveItem.QueueFree();
    ActiveItem = null;
    ArrangeItems();
  }

  public void ArrangeItems()
  {
    float itemStride = 100.0f;
    float inventoryCenter = 360.0f;

    int itemCount = GetNode("Items").GetChildren().Count;
    int itemIndex = 0;
    foreach (Node node in GetNode("Items").GetChildren())
    {
      // Centres the row on x 360: with 3 items the offset is -100, giving x 260, 360 and 460.
      float itemOffset = -(itemCount - 1.0f) / 2.0f * itemStride;
      float itemPos = inventoryCenter + itemOffset + itemIndex * itemStride;

      Item item = (Item)node;
      item.BasePosition = new Vector2(itemPos, 840);

      itemIndex++;
    }
  }

	public void OnItemClicked(Item item)
  {
    // Clicking the selected item deselects it; clicking another item moves the selection, so only
    // one item is active.
    if (item.IsActive) {
      ActiveItem = null;
      item.IsActive = false;
      return;
    }

    if (ActiveItem != null) {
      ActiveItem.IsActive = false;
    }

    ActiveItem = item;
    item.IsActive = true;
  }

	public void DisplayMessage(string message)
  {
    _messageDisplay.Text = message;
    _messageDisplay.Size = _messageDisplay.GetMinimumSize();
    _messageDisplay.Position = new Vector2(360 - _messageDisplay.Size.X / 2, 740);
    // Passing -1 uses the timer's configured wait time; a new message restarts the countdown.
    _messageTimer.Start(-1.0);
  }

	private void clearMessage()
  {
    _messageDisplay.Text = "";
  }
}

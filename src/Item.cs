/*
 * Represents a single inventory item whose name and sprite frame come from a static table keyed by
 * Id. Initialize looks up the entry, crops the sprite's atlas texture to that frame and sets up a
 * name label shown while the hitbox is hovered. Each frame, _Process moves the node to
 * BasePosition, which Inventory assigns. It also makes the sprite follow the mouse above other
 * sprites while IsActive is set, and returns it otherwise.
 */
using Godot;
using System.Collections.Generic;

public partial class Item : Node2D
{
	public Id ItemId;
	public string DisplayName;
	public Vector2 BasePosition;
	public bool IsActive;
	public int LabelOffset = 50;
	private Label _label;
	private Sprite2D _sprite;
	private ClickableArea _hitbox;

	public override void _Ready()
	{
		_label = GetNode<Label>("Label");
		_sprite = GetNode<Sprite2D>("Sprite");
		_hitbox = GetNode<ClickableArea>("Hitbox");
	}

	/// <summary>
	/// Must be called after _Ready. Id.None has no table entry, so the lookup throws for it.
	/// </summary>
	public void Initialize(Id itemId)
	{
		(string displayName, Vector2 frame) = itemInfo[itemId];

		ItemId = itemId;
		DisplayName = displayName;

		AtlasTexture spriteTexture = (AtlasTexture)GetNode<Sprite2D>("Sprite").Texture;
		int spriteSize = 80;
		// Frames are 80-pixel cells, so Key1 at (3, 0) crops the region starting at (240, 0).
		Vector2 spriteOrigin = new(frame.X * spriteSize, frame.Y * spriteSize);
		spriteTexture.Region = new Rect2(spriteOrigin, new Vector2(spriteSize, spriteSize));

		// Label
		_label.Text = DisplayName;
		_label.Size = _label.GetMinimumSize();
		// Centres the label horizontally, LabelOffset pixels below the item's origin.
		_label.Position = new Vector2(-_label.Size.X / 2, LabelOffset);
		_label.Visible = false;
		_hitbox.MouseEntered += () => _label.Visible = true;
		_hitbox.MouseExited += () => _label.Visible = false;
	}

	public override void _Process(double delta)
	{
		// Assigned every frame, so a new BasePosition from ArrangeItems takes effect on the next
		// frame.
		Position = BasePosition;

		if (IsActive) {
			Vector2 mousePos = GetViewport().GetMousePosition();
			_sprite.GlobalPosition = mousePos;
			_sprite.ZIndex = 10;
			_label.Visible = false;
		} else {
			_sprite.Position = new Vector2(0, 0);
			_sprite.ZIndex = 0;
		}
	}

	private static Dictionary<Id, (string displayName, Vector2 frame)> itemInfo = new()
  {
    { Id.Banner,    ("Green banner",    new Vector2(0, 0)) },
    { Id.BannerBar, ("Wooden stick",    new Vector2(1, 0)) },
    { Id.Bulb,      ("UV bulb",         new Vector2(2, 0)) },
    { Id.Key1,      ("Gold key",        new Vector2(3, 0)) },
    { Id.Knife,     ("Knife",           new Vector2(4, 0)) },
    { Id.Wires,     ("Loose wires",     new Vector2(0, 1)) },
    { Id.Poker,     ("Fire poker",      new Vector2(1, 1)) },
    { Id.WaterJug,  ("Jug of water",    new Vector2(2, 1)) },
    { Id.Matches,   ("Matches",         new Vector2(3, 1)) },
    { Id.Key2,      ("Rust red key",    new Vector2(4, 1)) },
    { Id.Crystal,   ("Energy crystal",  new Vector2(0, 2)) },
  };

  public enum Id
  {
    None,
    Banner,
    BannerBar,
    Bulb,
    Key1,
    Knife,
    Wires,
    Poker,
    WaterJug,
    Matches,
    Key2,
    Crystal,
  }
}

/*
 * Does the engine's part for this game and no more: makes the tree, loads res://Main.tscn as the
 * main scene and turns typed commands into clicks, hovers and frames. The start and the tests
 * both play through it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Godot;

namespace GodotStandIn
{
	public class Session
	{
		private readonly SceneTree _tree = new();
		private Node _hovered;

		public Session()
		{
			Main = GD.Load<PackedScene>("res://Main.tscn").Instantiate<Main>();
			Do(() => _tree.Root.AddChild(Main));
		}

		public Main Main { get; }

		public bool Ended => _tree.Quitting;

		/// <summary>
		/// Runs one command: click PATH, hover PATH, item NAME or wait SECONDS; a PATH is looked
		/// for below the current room, then below Main.
		/// </summary>
		public Screen Run(string command)
		{
			string[] words = command.Trim().Split(' ', 2);
			string argument = words.Length > 1 ? words[1].Trim() : "";
			Node node = words[0] == "item"
				? Main.Find("Inventory/Items")?.GetChildren().Find(item => item.Find("Label") is Label label && label.Text == argument)?.Find("Hitbox")
				: currentRoom()?.Find(argument) ?? Main.Find(argument);
			double seconds = 0;
			string note = words[0] switch
			{
				"click" or "hover" or "item" => missing(node, argument),
				"wait" when double.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) => null,
				_ => "commands: click PATH, hover PATH, item NAME, wait SECONDS",
			};
			if (note != null)
			{
				Screen screen = show();
				screen.Note = note;
				return screen;
			}
			return Do(() =>
			{
				if (words[0] == "hover") hover(node);
				else if (words[0] != "wait") click(node);
				for (int i = (int)Math.Round(seconds * 60); i > 1 && !Ended; i--) _tree.Frame();
			});
		}

		/// <summary>
		/// Runs action on the main loop, then one frame, and returns what the screen shows.
		/// </summary>
		public Screen Do(Action action)
		{
			SynchronizationContext outer = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(_tree.Context);
			try
			{
				action();
				_tree.Frame();
			}
			finally
			{
				SynchronizationContext.SetSynchronizationContext(outer);
			}
			return show();
		}

		private Node currentRoom() => Main.Find("CurrentRoom").GetChildren().LastOrDefault(room => !room.QueuedForDeletion);

		private static string missing(Node node, string name)
		{
			if (node == null) return name + " isn't there";
			return node is CanvasItem item && !item.IsVisibleInTree() ? name + " is hidden" : null;
		}

		private void click(Node node)
		{
			InputEventMouseButton press = new() { Pressed = true };
			// A click is one press with no position and no release, handed straight to the node
			// rather than found by picking as in Godot.
			if (node is Area2D area) area._InputEvent(_tree.Root, press, 0);
			else node.EmitSignal("GuiInput", press);
		}

		private void hover(Node node)
		{
			_hovered?.EmitSignal("MouseExited");
			_hovered = node;
			if (node is Node2D node2D) _tree.Root.MousePosition = node2D.GlobalPosition;
			node.EmitSignal("MouseEntered");
		}

		private Screen show()
		{
			Screen screen = new() { Ended = Ended };
			if (Main.Find("Menu") is CanvasItem { Visible: true } menu)
			{
				screen.Menu = menu.GetChildren().OfType<Label>().Where(label => label.Visible)
					.Select(label => label.Name + (label.ColorOverrides.TryGetValue("font_color", out Color color) ? " " + color : "")).ToList();
			}
			if (currentRoom() is Node2D room)
			{
				screen.Room = room.Name;
				screen.RoomPosition = room.Position;
				screen.Nodes = new();
				addLeaves(room, "", screen.Nodes);
			}
			if (Main.Find("InventoryBackground") is CanvasItem { Visible: true })
			{
				screen.Inventory = new();
				foreach (Node item in Main.Find("Inventory/Items").GetChildren())
				{
					Label label = (Label)item.Find("Label");
					screen.Inventory.Add($"{label.Text} {((Node2D)item).Position.X}" + (item is Item { IsActive: true } ? " held" : ""));
					if (label.Visible) screen.ShownName = label.Text;
				}
			}
			string message = (Main.Find("Inventory/Message") as Label)?.Text;
			screen.Message = string.IsNullOrEmpty(message) ? null : message;
			screen.Sounds = new(_tree.SoundsStarted);
			_tree.SoundsStarted.Clear();
			screen.Playing = Main.Find("AudioEngine").GetChildren().OfType<AudioStreamPlayer>().Where(player => player.Playing).Select(player => player.Name).ToList();
			return screen;
		}

		private static void addLeaves(Node node, string path, List<string> leaves)
		{
			foreach (Node child in node.GetChildren())
			{
				if (child is not CanvasItem { Visible: true }) continue;
				string childPath = path + child.Name;
				if (child.GetChildren().Count > 0) addLeaves(child, childPath + "/", leaves);
				else leaves.Add(child is AnimatedSprite2D sprite ? $"{childPath}:{sprite.Frame}" : childPath);
			}
		}
	}

	/// <summary>
	/// What the screen shows after a command; a part that isn't on screen is null.
	/// </summary>
	public class Screen
	{
		public string Note;
		public List<string> Menu;
		public string Room;
		public Vector2 RoomPosition;
		public List<string> Nodes;
		public List<string> Inventory;
		public string ShownName;
		public string Message;
		public List<string> Sounds;
		public List<string> Playing;
		public bool Ended;

		public override string ToString()
		{
			List<string> lines = new();
			if (Note != null) lines.Add(Note);
			if (Menu != null) lines.Add("menu: " + string.Join(", ", Menu));
			if (Room != null) lines.Add($"room {Room}" + (RoomPosition == default ? ": " : $" shaken to {RoomPosition.X:0.#},{RoomPosition.Y:0.#}: ") + string.Join(" ", Nodes));
			if (Inventory != null) lines.Add("inventory: " + string.Join(" | ", Inventory) + (ShownName != null ? $" (name shown: {ShownName})" : ""));
			if (Message != null) lines.Add("message: " + Message);
			lines.Add("sounds: " + string.Join(" ", Sounds) + (Playing.Count > 0 ? " (playing: " + string.Join(" ", Playing) + ")" : ""));
			if (Ended) lines.Add("the game has quit");
			return string.Join(Environment.NewLine, lines);
		}
	}
}

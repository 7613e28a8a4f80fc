/*
 * Stands in for Godot's engine: the node types the game uses. GetNode creates a node it doesn't
 * find, since the scenes are not written, and media lasts a fixed time: an animation and a sound
 * 1 s each.
 */
using System;
using System.Collections.Generic;

namespace Godot
{
	public partial class Node : GodotObject
	{
		private readonly List<Node> _children = new();
		private Node _parent;
		private SceneTree _tree;
		private bool _ready;

		public string Name { get; set; }

		internal bool QueuedForDeletion { get; set; }

		public virtual void _Ready()
		{
		}

		public virtual void _Process(double delta)
		{
		}

		internal virtual void Advance(double delta)
		{
		}

		public SceneTree GetTree() => _tree;

		public Viewport GetViewport() => _tree?.Root;

		public Node GetParent() => _parent;

		public List<Node> GetChildren() => new(_children);

		public void AddChild(Node node)
		{
			string name = node.Name ?? node.GetType().Name;
			node.Name = name;
			// A clashing name gets 2, 3 and so on appended, so a second Item becomes Item2. Godot
			// gives such a node an @-marked generated name unless a readable name is forced.
			for (int i = 2; Find(node.Name) != null; i++) node.Name = name + i;
			node._parent = this;
			_children.Add(node);
			if (_tree != null) node.Enter(_tree);
		}

		public void RemoveChild(Node node)
		{
			_children.Remove(node);
			node._parent = null;
			node.exit();
		}

		public void QueueFree()
		{
			QueuedForDeletion = true;
			_tree?.QueueFree(this);
		}

		/// <summary>
		/// A node that isn't there is made of the type asked for, with Node2D folders on the way; a
		/// node of a base type is replaced in place by the derived type asked for.
		/// </summary>
		public T GetNode<T>(NodePath path) where T : class => (T)(object)getOrCreate(path, typeof(T));

		public Node GetNode(NodePath path) => Find(path) ?? getOrCreate(path, typeof(Node2D));

		/// <summary>
		/// Returns the node at path, or null, without creating any.
		/// </summary>
		internal Node Find(string path)
		{
			Node node = this;
			// Only child names split on '/' are followed. Unlike Godot, '..', absolute paths and %
			// unique names are not resolved.
			foreach (string name in path.Split('/'))
			{
				node = node?._children.Find(child => child.Name == name);
			}
			return node;
		}

		internal void Enter(SceneTree tree)
		{
			_tree = tree;
			foreach (Node child in GetChildren()) child.Enter(tree);
			if (_ready) return;
			_ready = true;
			_Ready();
		}

		private Node getOrCreate(string path, Type type)
		{
			Node node = this;
			string[] names = path.Split('/');
			for (int i = 0; i < names.Length; i++)
			{
				Node child = node.Find(names[i]);
				if (child == null)
				{
					child = (Node)Activator.CreateInstance(i == names.Length - 1 ? type : typeof(Node2D));
					child.Name = names[i];
					node.AddChild(child);
				}
				else if (i == names.Length - 1 && type.IsSubclassOf(child.GetType()))
				{
					child = node.replace(child, type);
				}
				node = child;
			}
			return node;
		}

		private Node replace(Node old, Type type)
		{
			Node node = (Node)Activator.CreateInstance(type);
			node.Name = old.Name;
			if (node is CanvasItem item && old is CanvasItem oldItem) item.Visible = oldItem.Visible;
			foreach (Node child in old._children) child._parent = node;
			node._children.AddRange(old._children);
			old._children.Clear();
			_children[_children.IndexOf(old)] = node;
			node._parent = this;
			old._parent = null;
			old._tree = null;
			if (_tree != null) node.Enter(_tree);
			return node;
		}

		private void exit()
		{
			_tree = null;
			foreach (Node child in _children) child.exit();
		}
	}

	public class Viewport : Node
	{
		internal Vector2 MousePosition { get; set; }

		public Vector2 GetMousePosition() => MousePosition;
	}

	public class CanvasItem : Node
	{
		public bool Visible { get; set; } = true;

		public int ZIndex { get; set; }

		public Color SelfModulate { get; set; } = new(1, 1, 1);

		internal bool IsVisibleInTree() => Visible && (GetParent() is not CanvasItem parent || parent.IsVisibleInTree());
	}

	public class Node2D : CanvasItem
	{
		public Vector2 Position { get; set; }

		public Vector2 GlobalPosition
		{
			// Only positions are summed, because this stub has no rotation or scale, unlike
			// Godot's Node2D.
			get => Position + parentPosition();
			set => Position = value - parentPosition();
		}

		private Vector2 parentPosition() => GetParent() is Node2D parent ? parent.GlobalPosition : default;
	}

	public class Control : CanvasItem
	{
		public delegate void GuiInputEventHandler(InputEvent @event);

		public event Action MouseEntered;
		public event Action MouseExited;
		public event GuiInputEventHandler GuiInput;

		internal readonly Dictionary<string, Color> ColorOverrides = new();

		public Vector2 Position { get; set; }

		public Vector2 Size { get; set; }

		public virtual Vector2 GetMinimumSize() => default;

		public void AddThemeColorOverride(StringName name, Color color) => ColorOverrides[name] = color;
	}

	public class Label : Control
	{
		public string Text { get; set; } = "";

		/// <summary>
		/// No font is loaded: each character is 10 units wide and a line 20 high.
		/// </summary>
		public override Vector2 GetMinimumSize() => new(Text.Length * 10, 20);
	}

	public class ColorRect : Control
	{
	}

	public class Texture2D : GodotObject
	{
	}

	public class AtlasTexture : Texture2D
	{
		public Rect2 Region { get; set; }
	}

	/// <summary>
	/// Its texture is a blank placeholder of its own, as the art is not in the repository.
	/// </summary>
	public class Sprite2D : Node2D
	{
		public Texture2D Texture { get; set; } = new AtlasTexture();
	}

	public class AnimatedSprite2D : Node2D
	{
		public StringName Animation { get; private set; }

		public int Frame { get; private set; }

		/// <summary>
		/// Play only records the name. Unlike Godot, frames never advance here, and Frame changes
		/// only through SetFrame.
		/// </summary>
		public void Play(StringName name) => Animation = name;

		public void SetFrame(int frame) => Frame = frame;
	}

	public class AnimationMixer : Node
	{
		public delegate void AnimationFinishedEventHandler(StringName animName);

		public new class SignalName : Node.SignalName
		{
			public static readonly StringName AnimationFinished = "AnimationFinished";
		}

		public event AnimationFinishedEventHandler AnimationFinished;
	}

	public class AnimationPlayer : AnimationMixer
	{
		private StringName _current;
		private double _position;

		public double CurrentAnimationLength => 1;

		public void Play(StringName name)
		{
			_current = name;
			_position = 0;
		}

		/// <summary>
		/// The update argument is ignored, unlike Godot, where true applies the animation at once.
		/// </summary>
		public void Seek(double seconds, bool update = false) => _position = seconds;

		internal override void Advance(double delta)
		{
			if (_current == null || (_position += delta) < CurrentAnimationLength - 1e-6) return;
			StringName finished = _current;
			_current = null;
			EmitSignal(SignalName.AnimationFinished, finished);
		}
	}

	public class AudioStreamPlayer : Node
	{
		private double _position;

		public new class SignalName : Node.SignalName
		{
			public static readonly StringName Finished = "Finished";
		}

		public event Action Finished;

		public bool Playing { get; private set; }

		public void Play(float fromPosition = 0)
		{
			Playing = true;
			_position = fromPosition;
			GetTree()?.SoundsStarted.Add(Name);
		}

		public void Stop() => Playing = false;

		internal override void Advance(double delta)
		{
			if (!Playing || (_position += delta) < 1 - 1e-6) return;
			Playing = false;
			EmitSignal(SignalName.Finished);
		}
	}

	public class Timer : Node
	{
		public new class SignalName : Node.SignalName
		{
			public static readonly StringName Timeout = "Timeout";
		}

		public event Action Timeout;

		public double WaitTime { get; set; } = 1;

		public double TimeLeft { get; private set; }

		public void Start(double timeSec = -1)
		{
			if (timeSec > 0) WaitTime = timeSec;
			TimeLeft = WaitTime;
		}

		internal override void Advance(double delta)
		{
			// The timer stops at zero, as Godot's does only with one_shot set; by default Godot
			// restarts it.
			if (TimeLeft <= 0 || (TimeLeft -= delta) > 1e-6) return;
			TimeLeft = 0;
			EmitSignal(SignalName.Timeout);
		}
	}

	public class Area2D : Node2D
	{
		public event Action MouseEntered;
		public event Action MouseExited;

		public virtual void _InputEvent(Viewport viewport, InputEvent @event, int shapeIdx)
		{
		}
	}
}

/*
 * Stands in for Godot's engine: the core types of its C# API that the game calls. A signal is
 * the event of that name; EmitSignal calls it and completes the SignalAwaiters made for it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Godot
{
	[AttributeUsage(AttributeTargets.Delegate)]
	public class SignalAttribute : Attribute
	{
	}

	public partial class GodotObject
	{
		private readonly Dictionary<string, List<SignalAwaiter>> _awaiters = new();

		public class SignalName
		{
		}

		public void EmitSignal(StringName signal, params object[] args)
		{
			string name = signal;
			for (Type type = GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (field == null) continue;
				try
				{
					(field.GetValue(this) as Delegate)?.DynamicInvoke(args);
				}
				catch (TargetInvocationException e)
				{
					ExceptionDispatchInfo.Throw(e.InnerException);
				}
				break;
			}
			if (_awaiters.Remove(name, out List<SignalAwaiter> awaiters))
			{
				foreach (SignalAwaiter awaiter in awaiters) awaiter.Complete(args);
			}
		}

		public SignalAwaiter ToSignal(GodotObject source, StringName signal)
		{
			SignalAwaiter awaiter = new();
			if (!source._awaiters.TryGetValue(signal, out List<SignalAwaiter> awaiters))
			{
				source._awaiters[signal] = awaiters = new();
			}
			awaiters.Add(awaiter);
			return awaiter;
		}
	}

	/// <summary>
	/// Completes when its signal is emitted, also before it is awaited; the code after the await
	/// resumes on the main loop, through the context that was current when the await began.
	/// </summary>
	public class SignalAwaiter : INotifyCompletion
	{
		private Action _continuation;
		private SynchronizationContext _context;
		private object[] _result;

		public bool IsCompleted { get; private set; }

		public SignalAwaiter GetAwaiter() => this;

		public object[] GetResult() => _result;

		public void OnCompleted(Action continuation)
		{
			_continuation = continuation;
			_context = SynchronizationContext.Current;
		}

		internal void Complete(object[] args)
		{
			IsCompleted = true;
			_result = args;
			if (_continuation == null) return;
			if (_context != null) _context.Post(_ => _continuation(), null);
			else _continuation();
		}
	}

	public sealed class StringName
	{
		private readonly string _name;

		private StringName(string name) => _name = name;

		public static implicit operator StringName(string name) => new(name);

		public static implicit operator string(StringName name) => name?._name;

		public override string ToString() => _name;
	}

	public sealed class NodePath
	{
		private readonly string _path;

		private NodePath(string path) => _path = path;

		public static implicit operator NodePath(string path) => new(path);

		public static implicit operator string(NodePath path) => path._path;
	}

	public record struct Vector2(float X, float Y)
	{
		public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.X + b.X, a.Y + b.Y);

		public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.X - b.X, a.Y - b.Y);
	}

	public record struct Rect2(Vector2 Position, Vector2 Size);

	public record struct Color(float R, float G, float B, float A = 1)
	{
		public Color(string html) : this(channel(html, 1), channel(html, 3), channel(html, 5))
		{
		}

		private static float channel(string html, int index) => int.Parse(html.Substring(index, 2), NumberStyles.HexNumber) / 255f;

		public override string ToString() => $"#{(int)MathF.Round(R * 255):x2}{(int)MathF.Round(G * 255):x2}{(int)MathF.Round(B * 255):x2}";
	}

	public readonly struct Callable
	{
		internal readonly Action Action;

		private Callable(Action action) => Action = action;

		public static Callable From(Action action) => new(action);
	}

	public static class GD
	{
		public static T Load<T>(string path) where T : class => new PackedScene(path) as T;
	}

	/// <summary>
	/// Scenes are not written: instantiating res://X.tscn creates the game's class named X, the
	/// scene's root script, and its nodes come into being where the code first asks for them.
	/// </summary>
	public class PackedScene : GodotObject
	{
		private readonly string _name;

		internal PackedScene(string path) => _name = Path.GetFileNameWithoutExtension(path);

		public T Instantiate<T>() where T : class
		{
			Node node = (Node)Activator.CreateInstance(typeof(PackedScene).Assembly.GetType(_name));
			node.Name = _name;
			return (T)(object)node;
		}
	}

	public static class Input
	{
		public enum CursorShape
		{
			Arrow,
			PointingHand,
		}

		/// <summary>
		/// Nothing is drawn here, so the cursor's shape has no effect.
		/// </summary>
		public static void SetDefaultCursorShape(CursorShape shape = CursorShape.Arrow)
		{
		}
	}

	public class InputEvent : GodotObject
	{
	}

	public class InputEventMouseButton : InputEvent
	{
		public bool Pressed { get; set; }
	}
}

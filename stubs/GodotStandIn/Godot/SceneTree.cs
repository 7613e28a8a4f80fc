/*
 * Stands in for Godot's engine: the scene tree and its main loop. A frame is 1/60 s: queued
 * continuations run, Timer nodes and the tree's timers count down, tweens advance, animations
 * and sounds advance, queued continuations run again, then each node's _Process in tree order,
 * then the queued frees.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Godot
{
	public class SceneTree : GodotObject
	{
		public const double FrameTime = 1.0 / 60;

		private readonly Queue<Action> _queued = new();
		private readonly List<SceneTreeTimer> _timers = new();
		private readonly List<Tween> _tweens = new();
		private readonly List<Node> _freeQueue = new();

		public SceneTree()
		{
			Context = new MainLoopContext(_queued);
			Root = new Viewport { Name = "root" };
			Root.Enter(this);
		}

		public Viewport Root { get; }

		public bool Quitting { get; private set; }

		/// <summary>
		/// Awaits resume here, on the main loop, as under Godot's synchronization context.
		/// </summary>
		internal SynchronizationContext Context { get; }

		internal List<string> SoundsStarted { get; } = new();

		public SceneTreeTimer CreateTimer(double timeSec)
		{
			SceneTreeTimer timer = new() { TimeLeft = timeSec };
			_timers.Add(timer);
			return timer;
		}

		public Tween CreateTween()
		{
			Tween tween = new();
			_tweens.Add(tween);
			return tween;
		}

		public void Quit() => Quitting = true;

		internal void QueueFree(Node node) => _freeQueue.Add(node);

		public void Frame()
		{
			runQueued();
			List<Node> nodes = new();
			collect(Root, nodes);
			foreach (Node node in nodes)
			{
				if (node is Timer) node.Advance(FrameTime);
			}
			foreach (SceneTreeTimer timer in _timers.ToArray())
			{
				if ((timer.TimeLeft -= FrameTime) > 1e-6) continue;
				_timers.Remove(timer);
				timer.EmitSignal(Timer.SignalName.Timeout);
			}
			foreach (Tween tween in _tweens.ToArray())
			{
				if (tween.Advance(FrameTime)) _tweens.Remove(tween);
			}
			foreach (Node node in nodes)
			{
				if (node is not Timer) node.Advance(FrameTime);
			}
			runQueued();
			foreach (Node node in nodes)
			{
				if (node.GetTree() == this) node._Process(FrameTime);
			}
			foreach (Node node in _freeQueue)
			{
				node.GetParent()?.RemoveChild(node);
			}
			_freeQueue.Clear();
		}

		private void runQueued()
		{
			while (_queued.TryDequeue(out Action action)) action();
		}

		private static void collect(Node node, List<Node> nodes)
		{
			nodes.Add(node);
			foreach (Node child in node.GetChildren()) collect(child, nodes);
		}

		private sealed class MainLoopContext : SynchronizationContext
		{
			private readonly Queue<Action> _queued;

			public MainLoopContext(Queue<Action> queued) => _queued = queued;

			public override void Post(SendOrPostCallback callback, object state) => _queued.Enqueue(() => callback(state));
		}
	}

	public class SceneTreeTimer : GodotObject
	{
		public event Action Timeout;

		public double TimeLeft { get; set; }
	}

	/// <summary>
	/// Runs its steps one after another: a property step sets the property, named in snake_case,
	/// when its time is up, and a callback step calls it.
	/// </summary>
	public class Tween : GodotObject
	{
		private readonly Queue<(double Duration, Action Run)> _steps = new();
		private double _elapsed;

		public enum EaseType
		{
			In,
		}

		public enum TransitionType
		{
			Cubic,
		}

		public Tween SetEase(EaseType ease) => this;

		public Tween SetTrans(TransitionType trans) => this;

		public void TweenProperty(GodotObject @object, NodePath property, object finalVal, double duration)
		{
			string name = string.Concat(Array.ConvertAll(((string)property).Split('_'), word => char.ToUpper(word[0]) + word[1..]));
			_steps.Enqueue((duration, () => @object.GetType().GetProperty(name).SetValue(@object, finalVal)));
		}

		public void TweenCallback(Callable callback) => _steps.Enqueue((0, callback.Action));

		/// <summary>
		/// Returns true once every step has run.
		/// </summary>
		internal bool Advance(double delta)
		{
			_elapsed += delta;
			while (_steps.TryPeek(out var step) && _elapsed >= step.Duration - 1e-6)
			{
				_elapsed -= step.Duration;
				_steps.Dequeue().Run();
			}
			return _steps.Count == 0;
		}
	}
}

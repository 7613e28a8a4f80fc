/*
 * Shakes a 2D root node by moving it to a new random offset every frame, scaled by a strength that
 * jumps or eases toward a target. Initialize must supply the root before any frame or Reset uses
 * it.
 */
using Godot;
using System;

public partial class ScreenShake : Node2D
{
    // The root of our game tree. Here we will apply screen shake to
    private Node2D _root;

    // The current strength of the shake. This is the absolute strength. Use to linearly change
    // your screen to a target strength
    private float _currentStrength;

    // The target strength of the shake. The screen will shake with the set strength. Set to smoothly change screen
    public float Strength;

    // The ease speed from the current strength to the target strength.
    public float Ease; // val <= 0 disables easing

    // Initialize and use it to give the ScreenShake the root
    public void Initialize(Node2D root)
    {
        _root = root;
    }

    // Set a new target strength the screen should shake
    public void SetTarget(float strength, float ease = 0)
    {
        Strength = strength;
        Ease = ease;
    }

    // Reset the screen to its origin
    public void Reset()
    {
        Strength = 0.0f;
        _currentStrength = 0.0f;
        // Zeroing both strengths keeps the next frame from moving the root off the origin.
        _root.Position = new Vector2(0, 0);
    }

    public override void _Process(double delta)
    {
        // Change the current strength to the target strength, with ease or without
        if (Ease > 0.0f)
        {
            // Each frame closes a fraction Ease*delta of the gap; for example, target 10, current
            // 0, Ease 5 and delta 0.1 give 5.
            _currentStrength += (Strength - _currentStrength) * Ease * (float)delta;
        }
        else
        {
            _currentStrength = Strength;
        }

        // Only shake when there's shake to be done
        if (_currentStrength > 0.0f)
        {
            // NextDouble is in [0,1), so each axis lands in [-strength, strength); strength 4 and
            // a roll of 0.75 give 2.
            var shakeOffsetX = (float)_rand.NextDouble() * _currentStrength * 2 - _currentStrength;
            var shakeOffsetY = (float)_rand.NextDouble() * _currentStrength * 2 - _currentStrength;
            _root.Position = new Vector2(shakeOffsetX, shakeOffsetY);
        }
        else
        {
            _root.Position = new Vector2(0, 0);
        }
    }

    private Random _rand = new Random();
}

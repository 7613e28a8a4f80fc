/*
 * Holds the game's progress as string values by key. Every room runs its SetDefaults each time
 * it is entered, so Ensure sets a value only when the key is still absent.
 */
using System.Collections.Generic;

public partial class GameState
{
	private readonly Dictionary<string, string> _values = new();

	public string this[string key]
	{
		get => _values[key];
		set => _values[key] = value;
	}

	public void Ensure(string key, string value)
	{
		_values.TryAdd(key, value);
	}
}

using UnityEngine;

/// <summary>
/// Create an event which can be raised with a custom arguments
/// </summary>
public abstract class BelderaEvent<T> : IBelderaEvent where T : new()
{
	/// <summary>
	/// One instance per event type shared by all callers, so raising Default must not rely on
	/// per-call fields.
	/// </summary>
	private static T _default = new T();
	public static T Default { get { return _default; } }
}

/*
 * Defines events carrying a performed trick, or a named score award with its jump multiplier.
 */
using UnityEngine;
using Beldera.JSONBase;

/// <summary>
/// game events for the LevelStats.cs
/// </summary>
public class TrickDone : BelderaEvent<TrickDone>
{
	public TrickInfo trick;

	public TrickDone(TrickInfo trick)
	{
		this.trick = trick;
	}

	/// <summary>
	/// Needed because BelderaEvent&lt;TrickDone&gt; requires a parameterless constructor to build
	/// its static Default.
	/// </summary>
	public TrickDone()
	{
	}
}

public class ScoreAdded : BelderaEvent<TrickDone>
{
	public string name;
	public int score;
	public int jumpMultiplier;

	public ScoreAdded(string name, int score, int jumpMultiplier = 0)
	{
		this.name = name;
		this.score = score;
		this.jumpMultiplier = jumpMultiplier;
	}

	public ScoreAdded()
	{
	}
}

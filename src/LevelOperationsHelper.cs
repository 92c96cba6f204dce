/*
 * Gives each event type a parameterless public method that raises it through
 * LevelOperations.Instance, so code able to call only such methods can trigger these events.
 */
using UnityEngine;


/// <summary>
/// This class is trying to connect Unity's event system with pure C# object system.
/// </summary>
public class LevelOperationsHelper : MonoBehaviour
{
	public void endGame()
	{
		// Default is one static instance per event type, so every call passes the same object to
		// subscribers.
		LevelOperations.Instance.call<EndGame>(EndGame.Default);
	}

	public void restart()
	{
		LevelOperations.Instance.call<Restart>(Restart.Default);
	}

	public void pauseStart()
	{
		LevelOperations.Instance.call<PauseStart>(PauseStart.Default);
	}

	public void pauseEnd()
	{
		LevelOperations.Instance.call<PauseEnd>(PauseEnd.Default);
	}

	public void resurrect()
	{
		LevelOperations.Instance.call<Resurrect>(Resurrect.Default);
	}

	public void exit()
	{
		LevelOperations.Instance.call<Exit>(Exit.Default);
	}

	public void newgesture()
	{
		LevelOperations.Instance.call<Newgesture>(Newgesture.Default);
	}

	public void terrainChanged()
	{
		LevelOperations.Instance.call<TerrainChanged>(TerrainChanged.Default);
	}

	/// <summary>
	/// LevelStats handles this by recomputing the deepest floor, which can in turn raise
	/// MaxFloorIncreased.
	/// </summary>
	public void playerPosChanged()
	{
		LevelOperations.Instance.call<PlayerPosChanged>(PlayerPosChanged.Default);
	}
}

using UnityEngine;

public enum GamePhases { // Maintain order to have them in the proper order when dying
	/// <summary>
	/// Values are 0 to 3 in declared order; reordering changes them.
	/// </summary>
	Playing,Dying,Tutorial,EndGame
}
public delegate void Invokable ();
public enum TimeType {RealTime,GameTime}

/*
 * Replays recorded changes by elapsed time; subclasses load them through StartReplay and apply
 * each one in SetState.
 */
using UnityEngine;
using Gesturator;


public abstract class AbstractReplayChanger<T> : MonoBehaviour where T:IChanges{

	protected T[] changes;
	public int counter = 0;
	protected float timer;

	public abstract void StartReplay(T[] data);

	protected abstract void SetState(T data);

	// Update is called once per frame
	public void Update () {
		if (changes == null || changes.Length == 0 || counter == changes.Length){
			enabled =false;
			return;
		}
		timer += Time.deltaTime;
		// Entries must ascend by Time, and at most one entry is applied per frame.
		if(changes[counter].Time <= timer) {

			SetState (changes [counter]);
			counter++;}
	}
}

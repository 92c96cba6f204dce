/*
 * Replays recorded gestures by forcing each one on the level's gesturator once the elapsed time
 * reaches its recorded time.
 */
using UnityEngine;
using Gesturator;

public class GestureReplay : MonoBehaviour {

    public static GestureReplay instance;

	Record[] gestures;
	GesturatorRoot gesturator;
	public int counter = 0;
	float timer;
    public void Awake()
    {
        instance = this;
    }
    // Use this for initialization
    public void StartReplay(Record[] data) {
		gestures = data;
		counter = 0;
		timer = 0;
		enabled = true;
		// Fetched again for each replay; if it is null, the next Update turns playback off.
		gesturator = Singleton<Level, DestroyOnLoad>.Instance.gesturator;

	}

	// Update is called once per frame
	public void Update () {
		if (gestures == null || gestures.Length == 0 || counter == gestures.Length || gesturator == null){
			enabled =false;
			return;
		}
		timer += Time.deltaTime;
		// Times must ascend, and at most one gesture is forced per frame.
		if(gestures[counter].time <= timer) {
			
			gesturator.SetForceGesture (gestures [counter].gesture);
			counter++;}
	}
}

using UnityEngine;


public class SoundInfo : MonoBehaviour {
	
	public AudioListener source;
	public float volume;
	public Transform bar;

	void Start () {	
	}
	
	void Update () {
		volume = getVolume();
		if (bar != null) {
		}
	}

	/// <summary>
	/// Takes the peak sample of 256 from channel 0 of the listener output.
	/// </summary>
	static float getVolume()
	{
		float[] data = new float[256];
		AudioListener.GetOutputData(data, 0);
		float peak = 0;
		foreach (var s in data) {
			if (s > peak) {
				peak = s;
			}
		}
		// The value is the log of Epsilon with the peak as the base, as a quotient of natural logs:
		// silence gives 0 rather than NaN.
		return Mathf.Log(Mathf.Epsilon) / Mathf.Log(peak);
	}
}

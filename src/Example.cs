using UnityEngine;

/// <summary>
/// Minimal listener for AudioProcessor: logs each beat and draws the spectrum as vertical lines.
/// </summary>
public class Example : MonoBehaviour {
	
	///setup everything
	void Start ()
	{
		//Reference main class
		AudioProcessor audioProcessor = FindObjectOfType<AudioProcessor>();
		//Register Events
		audioProcessor.onBeat.AddListener(onOnbeatDetected);
		audioProcessor.onSpectrum.AddListener(onSpectrum);
	}

	//this event will be called every time a Beat is detected.
	void onOnbeatDetected ()
	{	
		Debug.Log("Beat!!!");
	}

	//This event will be called while music is playing
	void onSpectrum(float[] spectrum)
	{
		for (int i = 0; i < spectrum.Length; ++i)
		{
			Vector3 start = new Vector3(i, 0, 0);
			Vector3 end = new Vector3(i, spectrum[i], 0);
			// One line per frequency bin, with x as the bin index and height as its magnitude.
			Debug.DrawLine(start, end);
		}
	}
}

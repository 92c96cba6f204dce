/*
 * Shows the graphics API, a smoothed frame time, the frame rate and the quality level every frame.
 */
using UnityEngine;
using UnityEngine.UI;
public class FPSDisplay : MonoBehaviour {

	float deltaTime = 0.0f;
	public TextEffect text;
	// Use this for initialization
	void Start () {
		text = GetComponent<TextEffect> ();
	}
	
	// Update is called once per frame
	void Update () {
		// Each frame moves the average 10% toward the new delta: an average of 0.02 and a delta of
		// 0.03 give 0.021.
		deltaTime = deltaTime + (Time.deltaTime - deltaTime) * 0.1f;
		float msec = deltaTime * 1000.0f;
		float fps = 1.0f / deltaTime;
		string str = SystemInfo.graphicsDeviceType + "  " + string.Format("{0:0.0} ms ({1:0.} fps)  q:{2} ", msec, fps, Quality.QualityManager.Quality);
		text.setText(str);
	}
}

/*
 * Watches the music's playback time against a fixed tempo and, once per half-beat slot, passes a
 * beat number to SoundEffectPlayer. It disables itself when no music source is set.
 */
using UnityEngine;

public class BPMDetector : MonoBehaviour {
	
	public GameObject debugObject;
	private int beatCount;
	public AudioSource music;
	public float beatDelay;
	public float bpm = 120;
	public float smoothing = 0.5f;
	public int beatInTact = 4;

	private bool isHalf;
	private int lastBeatAtFrame;

	void Start() {
	}

	void Update () {
		if (music == null) {
			this.enabled = false;
			return;
		}
		if (music.isPlaying) {
			int index = Mathf.RoundToInt((music.time - beatDelay) / (30f / bpm));
			if (Mathf.Abs((music.time - beatDelay) % (30f / bpm)) < 2 * Time.deltaTime && index != beatCount) {
				beatCount = index;
				lastBeatAtFrame = Time.frameCount;
				// At 120 bpm the slots are 0.25 s long. Index 7 is odd and sends (3 % 4) + 1 = 4,
				// while even indexes send 0.
				int beatType = ((beatCount / 2) % beatInTact) + 1;
				isHalf = beatCount % 2 == 0;
				SoundEffectPlayer.Instance.beat(isHalf ? 0 : beatType);
			}
		}
	}
}

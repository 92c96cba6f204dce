using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// The effects SoundEffectPlayer plays by key, and the mixer group they go through.
/// </summary>
[CreateAssetMenu(fileName = "Sound effects", menuName = "Beldera/Sound effect list")]
public class SoundEffectList : ScriptableObject {
	public SoundEffectSetup[] list = new SoundEffectSetup[0];
	public AudioMixerGroup effectMixerGroup;

	/// <summary>
	/// Forgets the last play times, so no effect is held back by minPause at start.
	/// </summary>
	public void Reset() {
		foreach (SoundEffectSetup s in list) {
			s.lastPlay = float.NegativeInfinity;
		}
	}
}

using UnityEngine;

/// <summary>
/// One keyed effect of a SoundEffectList; its AudioSource and last play time are set at run time.
/// </summary>
[System.Serializable]
public class SoundEffectSetup {
	public string key;
	[System.NonSerialized]
	public AudioSource source;
	[System.NonSerialized]
	public float lastPlay;
	public float minPause;
	public AudioClip[] multipleClips = new AudioClip[0];
	public float volumeOffset;
	public float strengthScale = 1;
	public float pitch = 1;
	public SyncType sync;
	public int syncOnBeat;
}

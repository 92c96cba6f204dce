/*
 * Plays keyed sound effects defined in a SoundEffectList, and Start gives each entry its own
 * AudioSource on the effect mixer group. play finds the key and skips it while within minPause. It
 * then sets clip, volume and pitch, and either plays at once or, for synced entries, queues the
 * entry until beat is called with a matching beat number.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using AdvancedInspector;

public class SoundEffectPlayer : Singleton<SoundEffectPlayer> {
	
	public SoundEffectList setup;
	public string debugKey;

	public HashSet<SoundEffectSetup> waiting = new HashSet<SoundEffectSetup>();

	public enum Effect {
		footStep,
		handStep,
		breath,
		bonus,
		debug,
	}

	[AdvancedInspector.Inspect]
	public void DebugTest () {
		play(debugKey);
	}

	[System.Serializable]
	public class EffectDictionary : UDictionary<Effect, SoundEffectSetup> {

	}

	public void beat (int beat) {
		// The set is copied first, because entries are removed from waiting inside the loop.
		SoundEffectSetup[] array = new SoundEffectSetup[waiting.Count];
		waiting.CopyTo(array);
		foreach (SoundEffectSetup setup in array) {
			// anyBeat entries skip beat 0, halfBeat entries take every call, and specificBeat
			// entries need syncOnBeat to equal the beat number.
			if (
				(setup.sync == SyncType.anyBeat && beat != 0) ||
				setup.sync == SyncType.halfBeat ||
				(setup.sync == SyncType.specificBeat && setup.syncOnBeat == beat) 
				) {
				setup.source.Play();
				setup.lastPlay = Time.timeSinceLevelLoad;
				waiting.Remove(setup);
			}
		}
	}

	void Start () {
		setup.Reset();
		foreach (SoundEffectSetup s in setup.list) {
			s.source = gameObject.AddComponent<AudioSource>();
			s.source.outputAudioMixerGroup = setup.effectMixerGroup;
		}
	}

	public void play (Effect type, float strength) {
		play(type.ToString(), strength);
	}

	public void play (string key) {
		play(key, 1);
	}

	public void play (string key, float strength) {
		SoundEffectSetup current = null;
		for (int i = 0; i < setup.list.Length; i++) {
			if (setup.list[i].key.Equals(key)) {
				current = setup.list[i];
				break;
			}
		}
		if (current == null) {
			PridaVia.CLogger.LogFormat<SoundEffectPlayer>("Effect with key {0} not found.", key);
			return;
		}
		if (current.lastPlay + current.minPause < Time.timeSinceLevelLoad) {
			if (current.multipleClips.Length > 0) {
				current.source.clip = current.multipleClips[UnityEngine.Random.Range(0, current.multipleClips.Length)];
			}
			// For example, volumeOffset 0.2, strengthScale 0.5 and strength 1 give a volume of
			// 0.7.
			current.source.volume = current.volumeOffset + strength * current.strengthScale;
			current.source.pitch = current.pitch;
			if (current.sync == SyncType.no) {
				current.source.Play();
				current.lastPlay = Time.timeSinceLevelLoad;
			} else {
				waiting.Add(current);
			}
		}
	}
}

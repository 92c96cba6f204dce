/*
 * Keeps one music player alive across scene loads, using two looping AudioSources. SwitchToId
 * loads the clip for an id from setup asynchronously out of Resources, then crossfades from the
 * current source to the other one, starting at the same playback time. Awake keeps a single
 * instance and destroys any duplicate. When the active scene changes to one with another name, all
 * sources fade out and the object is destroyed; otherwise, if enabled, playback switches to
 * onResetId. All fades run through the required ValAnimator.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using ValueAnimator;




[RequireComponent(typeof(ValAnimator))]
public class BlendingMusic : MonoBehaviour {

	public BlendingMusicList setup;
	public int onResetId;
	public float blendDuration;
	public float pitchChangeDuration;
	public float destroyFadeOutDuration;
	public AudioMixerGroup mixerGroup;
	public AudioClip firstAudioClip;

	private static BlendingMusic instance;

	public static BlendingMusic Instance {
		get {
			return instance;
		}
	}

	/// <summary>
	/// Index of the audible source. It moves to the other source only when a crossfade completes.
	/// </summary>
	private int sourceSwitch;
	private string loadedSceneName;
	/// <summary>
	/// Defaults to 0, so SwitchToId(0) is ignored until another id has been requested.
	/// </summary>
	private int playingId;
	private AudioSource[] sources;
	private ValAnimator animator;

	public bool useOnlyOnScenesWithSameName = true;
	public bool resetOnSceneReload = true;

	public void Awake() {
		// A duplicate is destroyed before it subscribes, so only the surviving instance reacts to
		// scene changes.
		if (instance != null && instance != this) {
			DestroyImmediate(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		SceneManager.activeSceneChanged += CheckSceneName;
		instance = this;
		animator = GetComponent<ValAnimator>();
		sources = new AudioSource[2];
		for(int s = 0; s < sources.Length; s++) {
			sources[s] = gameObject.AddComponent<AudioSource>();
			sources[s].outputAudioMixerGroup = mixerGroup;
			sources[s].loop = true;
		}

		sources[0].clip = firstAudioClip;
		sources[0].Play();
		loadedSceneName = SceneManager.GetActiveScene().name;
		// The second source stays disabled until a crossfade enables it.
		sources[1].enabled = false;
	}

	public void OnDestroy() {
		SceneManager.activeSceneChanged -= CheckSceneName;
	}

	private void CheckSceneName (Scene oldScene, Scene newScene) {
		bool finishing = false;
		if (useOnlyOnScenesWithSameName) {
			if (!newScene.name.Equals(loadedSceneName)) {
				finishing = true;
				animator.addAnimation(this.transform, (data) => {
					float val = 1 - data.progress;
					for (int a = 0; a < sources.Length; a++) {
						// Mathf.Min keeps a quiet or half-faded source from getting louder during
						// the fade-out.
						sources[a].volume = Mathf.Min(val, sources[a].volume);
					}
				}, destroyFadeOutDuration, () => {
					DestroyImmediate(gameObject);
				}, 1f);
			}
		}
		// The fade-out path skips the reset, so no clip starts loading on an object that is about
		// to be destroyed.
		if (resetOnSceneReload && !finishing) {
			SwitchToId(onResetId);
		}
	}

	public void SwitchToId (int id) {
		if (playingId == id) {
			return;
		}
		playingId = id;
		if (id >= setup.resourcePaths.Length || id < 0) {
			Debug.LogError("Id is out of range");
			return;
		}
		StartCoroutine(LoadClipWithId(id));
	}

	private System.Collections.IEnumerator LoadClipWithId(int id) {
		var request = Resources.LoadAsync<AudioClip>(setup.resourcePaths[id]);
		yield return request;
		
		AudioSource currentSource = sources[sourceSwitch];
		int next = (sourceSwitch + 1) % sources.Length;
		AudioSource nextSource = sources[next];
		nextSource.clip = request.asset as AudioClip;
		if (nextSource.clip == null) {
			Debug.LogErrorFormat("Resource path id {0} ({1}) not refering to audio clip.", id, setup.resourcePaths[id]);
			yield break;
		}
		// The new clip starts at the current source's playback position instead of from zero.
		nextSource.time = currentSource.time;
		nextSource.Play();
		nextSource.enabled = true;
		animator.addAnimation(transform, (data) => {
			currentSource.volume = 1 - data.progress;
			nextSource.volume = data.progress;
		}, blendDuration, () => {
			currentSource.enabled = false;
			// The faded-in source becomes current, also when a second load faded in the same one.
			sourceSwitch = next;
		}, 1f);
	}

	public void SetPitch (float amount = 1f) {
		if (animator == null) {
			Debug.LogError("Assign val animator to edit pitch.");
			return;
		}
		// Both sources always receive the same pitch, so source 0's pitch is the starting point
		// for the interpolation.
		float originalPitch = sources[0].pitch;
		animator.addAnimation(transform, (data) => {
			float pitch = Mathf.Lerp(originalPitch, amount, data.progress);
			for (int i = 0; i < sources.Length; i++) {
				sources[i].pitch = pitch;
			}
		}, pitchChangeDuration);
	}
}

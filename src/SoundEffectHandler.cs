/*
 * Plays named sound effects through SoundEffectPlayer and emits particle bursts linked to the same
 * name. An effect string is a key, optionally followed by ';' and then either a numeric strength
 * or the name of an Animator float parameter that supplies it. With muteWhenNotRendering and a
 * renderer set, nothing plays while that renderer is invisible. ColorSetter subclasses let a link
 * tint its particles when they are emitted.
 */
using UnityEngine;
using ValueAnimator;


public class SoundEffectHandler : MonoBehaviour {

	private Animator animator;
	public bool muteWhenNotRendering = false;
	public Renderer rendererReference;
	public ParticleLink[] particlesBySound;

	void OnEnable () {
		animator = GetComponent<Animator>();
	}
	
	public void Play (string effect) {
		if (rendererReference != null && muteWhenNotRendering) {
			if (!rendererReference.isVisible) {
				return;
			}
		}
		var parts = effect.Split(';');
		if (parts.Length == 1) {
			SoundEffectPlayer.Instance.play(effect);
			Emit(effect);
		} else {
			float value;
			// For example, "jump;0.5" plays jump at strength 0.5, while "jump;Speed" reads the
			// Animator's Speed float.
			if (float.TryParse(parts[1], out value)) {
				// second part is a number
				SoundEffectPlayer.Instance.play(parts[0], value);
				Emit(parts[0]);
			} else {
				// We have to gain the parameter from animator
				if (animator == null) {
					PridaVia.CLogger.LogWarningFormat("#sounds# Attach sound effect handler to object with Animator for volume driven by parameter.");
					return;
				}
				SoundEffectPlayer.Instance.play(parts[0], animator.GetFloat(parts[1]));
				Emit(parts[0]);
			}
		}
	}

	public void Play(string effect, float strength) {
		if (rendererReference != null && muteWhenNotRendering) {
			if (!rendererReference.isVisible) {
				return;
			}
		}
		SoundEffectPlayer.Instance.play(effect, strength);
		Emit(effect);
	}

	public void Emit(string effect) {
		if (particlesBySound != null) {
			for (int i = 0; i < particlesBySound.Length; i++) {
				// Only the first link with a matching sound fires, because the return below ends
				// the search.
				if (particlesBySound[i].sound.Equals(effect)) {
					var particle = particlesBySound[i];
					if (particle.colorSetter != null) {
						// The color is sampled once, so repeated bursts keep it.
						var parms = new ParticleSystem.EmitParams() {
							startColor = particle.colorSetter.GetColor()
						};
						particle.particles.Emit(parms, particle.amount);
						// Besides the first burst, a duration above 0.01 makes the default
						// ValAnimator's callback emit the same burst again for duration seconds.
						if (particle.duration > 0.01) {
							ValAnimator.GetDefault().addAnimation(particle.particles.transform, (data) => {
								particle.particles.Emit(parms, particle.amount);
							}, particle.duration, null);
						}
					} else {
						particle.particles.Emit(particle.amount);
						if (particle.duration > 0.01) {
							ValAnimator.GetDefault().addAnimation(particle.particles.transform, (data) => {
								particle.particles.Emit(particle.amount);
							}, particle.duration, null);
						}
					}
					return;
				}
			}
		}
	}
	
	[System.Serializable]
	public class ParticleLink {
		public ParticleSystem particles;
		public int amount;
		public string sound;
		public ColorSetter colorSetter;
		public float duration;
	}


	public abstract class ColorSetter : MonoBehaviour {
		public abstract Color GetColor();
	}
}

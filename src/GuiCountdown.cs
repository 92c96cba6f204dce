using System;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows a label and the whole seconds left, then calls back. It counts in real time, since a
/// bonus may slow the game almost to a stop while it runs.
/// </summary>
public class GuiCountdown : MonoBehaviour {
	public GameObject panel;
	public TMP_Text label;
	public TMP_Text counter;

	float remaining;
	bool running;
	Action onEnd;

	/// <summary>
	/// A countdown started while another runs replaces it; the replaced one calls back first, unless
	/// the same one starts again.
	/// </summary>
	public void startCountdown(int sec, string label, Action onEnd) {
		if (this.onEnd != null && this.onEnd != onEnd) {
			this.onEnd();
		}
		remaining = sec;
		running = true;
		this.onEnd = onEnd;
		this.label.SetTranslatedText(label);
		counter.text = sec.ToString();
		panel.SetActive(true);
	}

	/// <summary>
	/// Stops and hides the countdown without calling back.
	/// </summary>
	public void cancelCountdown() {
		running = false;
		onEnd = null;
		panel.SetActive(false);
	}

	void Update() {
		if (!running) {
			return;
		}
		remaining -= Time.unscaledDeltaTime;
		if (remaining > 0) {
			counter.text = Mathf.CeilToInt(remaining).ToString();
			return;
		}
		Action callback = onEnd;
		cancelCountdown();
		if (callback != null) {
			callback();
		}
	}
}

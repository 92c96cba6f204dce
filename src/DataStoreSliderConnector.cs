/*
 * Links a Slider to a DataStore float. Enabling copies the stored value into the slider, and
 * SetValue writes back at most once per saveRate seconds of unscaled time, deferring the latest
 * value within that window.
 */
using UnityEngine;
using SyleMex;
using UnityEngine.UI;




[RequireComponent(typeof(Slider))]
public class DataStoreSliderConnector : MonoBehaviour {

	public string value;
	public float saveRate = 0.3f;
	private float lastSave;

	private Slider slider;
	private float newValue;
	private bool invoked;

	void Start () {
	}

	void OnEnable () {
		slider = GetComponent<Slider>();
		UpdateValue();
	}

	public void SetValue (float value) {
		SetValue(value, false);
	}

	public void SetValue (float value, bool force = false) {
		if (lastSave + saveRate > Time.unscaledTime && !force) {
			newValue = value;
			if (!invoked) {
				invoked = true;
				// Only one delayed save is scheduled at a time; later calls within the window just
				// replace newValue.
				Invoke("SetValueDelayled", saveRate);
			}
		} else {
			lastSave = Time.unscaledTime;
			DataStore.Instance.SetFloat(this.value, value);
		}
	}

	private void SetValueDelayled () {
		invoked = false;
		lastSave = Time.unscaledTime;
		DataStore.Instance.SetFloat(value, newValue);
	}

	public void UpdateValue () {
		if (slider != null) {
			slider.value = DataStore.Instance.GetFloat(this.value);
		}
	}
}

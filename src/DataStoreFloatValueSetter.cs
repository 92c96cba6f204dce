/*
 * Sends the DataStore float stored under the key in value to onValueChanged. This happens on
 * Start, on every enable and whenever the store reports the key updated. The listener is removed
 * when the object is destroyed.
 */
using UnityEngine;
using UnityEngine.Events;
using SyleMex;




public class DataStoreFloatValueSetter : MonoBehaviour {

	public string value;
	private UpdateAction onChanged;

	[SerializeField]
	public StoreFloatEvent onValueChanged = new StoreFloatEvent();

	public void Start() {
		onChanged = DataStore.AddListenerUpdated(UpdateValue, value);
		UpdateValue();
	}

	public void OnDestroy() {
		DataStore.RemoveListenerUpdated(onChanged);
	}

	public void OnEnable() {
		UpdateValue();
	}

	public void UpdateValue () {
		PridaVia.CLogger.LogFormat("#DataStore# receiving callback for value {0}", value);
		float val = DataStore.Instance.GetFloat(value);
		onValueChanged.Invoke(val);
	}

	[System.Serializable]
	public class StoreFloatEvent : UnityEvent<float> { }
}

using UnityEngine;
using UnityEngine.Events;

public class KeyAction : MonoBehaviour {
    public KeyCode key;
    public UnityEvent action = new UnityEvent();

	// Use this for initialization
	public void Start () {
	
	}
	
	// Update is called once per frame
	public void Update () {
	    // GetKeyDown is true only on the frame the key goes down, so holding the key fires once.
	    if(Input.GetKeyDown(key)) {
            action.Invoke();
        }
	}
}

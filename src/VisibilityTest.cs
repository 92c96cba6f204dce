using UnityEngine;

/// <summary>
/// Tracks whether any camera renders this object, including the scene view camera in the editor.
/// </summary>
public class VisibilityTest : MonoBehaviour {
	public bool visible = false;
	// Use this for initialization
	void Start () {
		
	}
	void OnBecameInvisible() {
		visible = false;
	}

	void OnBecameVisible() {
		visible = true;
	}
	// Update is called once per frame
	void Update () {
		
	}
}

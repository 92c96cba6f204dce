/*
 * Lets the Up and Down arrow keys raise or lower the _blurSizeXY value of this object's material
 * at one unit per second, held between 0 and 20, and shows the current value on screen.
 */
using UnityEngine;
using UnityEngine.UI;


public class BlurControl : MonoBehaviour {
    private float value;

	// Use this for initialization
	void Start () {
        value = 0.0f;
        // Renderer.material gives this renderer its own material instance, so other objects
        // sharing the material keep their value.
        transform.GetComponent<Renderer>().material.SetFloat("_blurSizeXY", value);
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetKey(KeyCode.UpArrow))
        {
            value += Time.deltaTime;
            if (value > 20) value = 20;
            transform.GetComponent<Renderer>().material.SetFloat("_blurSizeXY", value);
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            value = (value - Time.deltaTime) % 20;
            if (value < 0) value = 0;
            transform.GetComponent<Renderer>().material.SetFloat("_blurSizeXY", value);
        }
	}

    void OnGUI()
    {
        GUI.TextArea(new Rect(10, 10, 200, 50), "Press the 'Up' and 'Down' arrows \nto interact with the blur plane\nCurrent value: "+value);
    }
}

using UnityEngine;

public class DebugLine : MonoBehaviour {
    public Transform lajna;
    public Transform mc;

    public Vector3 lastpos;

	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
        if (lajna == null)
        {
            enabled = false;
            return;
        }

        Vector3 dif = lastpos-mc.position;
	    
        // Plots frame time on x and scaled per-frame movement of mc on y, as a trace point.
        lajna.position = new Vector3(Time.deltaTime, 10 * dif.magnitude,0);
        lastpos = mc.position;
    }
}

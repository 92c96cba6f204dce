/*
 * Toggles the level's gesture input, refusing to enable it while the environment touch handler
 * reports that its last tap hit a touchable object.
 */
using UnityEngine;

public class GesturatorEnabler : MonoBehaviour {

    private static EnviromentTouching _touching; 

    private static EnviromentTouching touching
    {
        get
        {
            // The static cache is shared by all instances and filled by a scene search.
            if (_touching == null)
                _touching = Object.FindObjectOfType<EnviromentTouching>();
            return _touching;
        }
    }

	public void enable()
    {
        if(!touching.touched)   
            Level.Instance.gesturator.gestEnabled = true;
    }

    public void disable()
    {
        Level.Instance.gesturator.gestEnabled = false;
    }
}

/*
 * Turns a screen tap into a touch on the object under it. Rays are cast from the mouse position
 * through the main camera against a layer mask, and a hit carrying an ITouchable, on itself or its
 * parent, plays a sound and is touched. If the exact point misses, four nearby offsets are tried
 * in turn, stopping at the first success recorded in the public touched flag.
 */
using UnityEngine;

public class EnviromentTouching : MonoBehaviour
{
    public bool touched;
    public LayerMask layer;
    public string touchSound = "touchPart";
    private Camera _camera;

    private Camera cam
    {
        get
        {
            // Camera.main is looked up only while the cache is null, so a destroyed camera is
            // found again.
            if (_camera == null) _camera = Camera.main;
            return _camera;
        }
    }

    public void touch()
    {
        touched = false;
        touch(Input.mousePosition);
        // Offsets use integer division: on a 1080-pixel screen, 1080 / 22 gives 49 pixels up or
        // down and 1080 / 30 gives 36 pixels sideways.
        if (!touched)
            touch(Input.mousePosition + new Vector3(0, -Screen.height / 22, 0));
        if (!touched)
            touch(Input.mousePosition + new Vector3(0, Screen.height / 22, 0));
        if (!touched)
            touch(Input.mousePosition + new Vector3(Screen.height / 30, 0, 0));
        if (!touched)
            touch(Input.mousePosition + new Vector3(-Screen.height / 30, 0, 0));
    }

    public void touch(Vector3 position)
    {
        Ray ray = cam.ScreenPointToRay(position);
        Debug.DrawLine(ray.origin, ray.origin + ray.direction * 200, Color.yellow);
        RaycastHit hit;
        if(Physics.Raycast(ray, out hit, 1000, layer))
        {
            Debug.DrawLine(hit.point, ray.origin, Color.red);
            if (((1 << hit.collider.gameObject.layer) & layer) != 0)
            {
                ITouchable touchable = hit.collider.gameObject.GetComponent<ITouchable>();
                if (touchable == null && hit.transform.parent != null)
                    touchable = hit.transform.parent.GetComponent<ITouchable>();
                if (touchable != null)
                {
                    touched = true;
                    SoundEffectPlayer.Instance.play(touchSound);
                    touchable.touch();
                }
            }
        }
        else
        {
            // A miss clears the flag, but a hit without an ITouchable leaves it unchanged.
            touched = false;
        }
    }
}

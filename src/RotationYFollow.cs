/*
 * In each LateUpdate, sets this object's world rotation to the followed object's yaw plus an
 * offset in degrees, with pitch and roll set to zero.
 */
using UnityEngine;

public class RotationYFollow : MonoBehaviour
{
    public Transform objectToFollow;
    public float offset;
    private Transform tr;

    private float velocity;

    public void OnEnable()
    {
        tr = transform;
    }


    public void LateUpdate()
    {
        tr.eulerAngles = new Vector3(0, objectToFollow.eulerAngles.y + offset, 0);
    }

}

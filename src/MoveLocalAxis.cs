using UnityEngine;

public class MoveLocalAxis : MonoBehaviour
{
    public Vector3 moveSpeed;

    private Transform tr;

    // Use this for initialization
    public void OnEnable()
    {
        tr = this.transform;
    }

    // Update is called once per frame
    public void Update()
    {
        tr.position += tr.rotation * moveSpeed * Time.deltaTime;
    }
}

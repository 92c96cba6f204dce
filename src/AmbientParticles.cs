/*
 * Each frame, moves this object to the level camera's height plus offset, keeping its own x and z.
 */
using UnityEngine;

public class AmbientParticles : Singleton<AmbientParticles>
{
    Transform cam, tr;
    public float offset = -5;

    void Start() {
        cam = Level.Instance.cam.transform;
        tr = transform;


    }

    void Update()
    {
        tr.position = new Vector3(tr.position.x, cam.position.y + offset, tr.position.z);
    }
}

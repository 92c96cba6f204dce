/*
 * When a collider enters this trigger, finds a PartHandler on it or its direct parent and deletes
 * it unless already passed.
 */
using UnityEngine;

public class DestroyOnCubeEnter : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        PartHandler part = other.GetComponent<PartHandler>();
        if (part == null && other.transform.parent != null)
            part = other.transform.parent.GetComponent<PartHandler>();
        if (part != null && !part.isPassed())
            part.delete();
    }
}

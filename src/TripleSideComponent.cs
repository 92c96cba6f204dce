/*
 * Builds a TripleSideObject on first access from this transform and the MeshFilters of the front,
 * top and rear children, in that argument order, and caches it.
 */
using UnityEngine;

public class TripleSideComponent : MonoBehaviour
{
    public Transform front;
    public Transform rear;
    public Transform top;

    private TripleSideObject _references;

    public TripleSideObject references
    {
        get
        {
            // The front, top and rear references must be set before the first read, because later
            // changes to them are not picked up.
            if (_references == null)
            {
                _references = new TripleSideObject(transform, front.GetComponent<MeshFilter>(),
                    top.GetComponent<MeshFilter>(), rear.GetComponent<MeshFilter>());
            }

            return _references;
        }
    }
}

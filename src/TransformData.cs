/*
 * A snapshot of a transform's world position, world rotation and local scale, taken with store and
 * written back with restore.
 */
using UnityEngine;

[System.Serializable]
public struct TransformData
{
    public Vector3 position;
    public Vector3 scale;
    public Quaternion rotation;

    /// <summary>
    /// This constructor is private, so callers take a snapshot through store.
    /// </summary>
    TransformData(Transform tr)
    {
        position = tr.position;
        rotation = tr.rotation;
        scale = tr.localScale;
    }
    public TransformData(Vector3 position, Vector3 scale, Quaternion rotation)
    {
        this.position = position;
        this.scale = scale;
        this.rotation = rotation;
    }
    /// <summary>
    /// Zero holds the origin, unit scale and identity rotation, so restoring it resets the
    /// transform to those values.
    /// </summary>
    static public TransformData Zero { get { return new TransformData(Vector3.zero, Vector3.one, Quaternion.identity); } }
    static public TransformData store(Transform transform)
    {
        return new TransformData(transform);
    }

    public void restore(Transform toTransform)
    {
        toTransform.position = position;
        toTransform.rotation = rotation;
        toTransform.localScale = scale;
    }
}

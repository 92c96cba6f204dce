using UnityEngine;

/// <summary>
/// Instance manager for shapes
/// </summary>
public class ShapeTrails : InstanceManager<MeshFilter>
{

}

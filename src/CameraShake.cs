using UnityEngine;

/// <summary>
/// Marks the camera that shakes; the shaking itself is Shaker's.
/// </summary>
public class CameraShake : MonoBehaviour
{
}

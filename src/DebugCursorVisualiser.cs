/*
 * Holds two cursor textures and an offset, with no behavior of its own.
 */
using UnityEngine;

public class DebugCursorVisualiser : MonoBehaviour {
    public Texture2D normal;
    public Texture2D mouseDown;
    public Vector2 offset;
}

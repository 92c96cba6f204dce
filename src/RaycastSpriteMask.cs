/*
 * Filters UI raycasts on this rect by the alpha of the assigned sprite. The hit point is measured
 * from the rect's bottom-left corner and scaled proportionally onto the sprite's texture rect. It
 * counts only where that texel's alpha is above zero, and an unreadable texture logs an error and
 * removes the component.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Complements masking based on pixel alpha values of a sprite
/// </summary>

[RequireComponent(typeof(RectTransform))]
public class RaycastSpriteMask : MonoBehaviour, ICanvasRaycastFilter
{
    private Sprite _sprite;
    public Sprite sprite;

    // Use this for initialization
    void Start()
    {
        _sprite = sprite;
    }

    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        RectTransform t = (RectTransform)transform;
        Vector2 local;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, sp, eventCamera, out local);
        var lp = new Vector2(local.x + t.pivot.x * t.rect.width, local.y + t.pivot.y * t.rect.height);

        var spriteRect = _sprite.textureRect;
        var r = t.rect;
        // A point 50 units across a 200-wide rect lands at spriteRect.x + 16 on a 64-texel-wide
        // sprite.
        int x = Mathf.FloorToInt(spriteRect.x + spriteRect.width * lp.x / r.width);
        int y = Mathf.FloorToInt(spriteRect.y + spriteRect.height * lp.y / r.height);
        try
        {
            var pixel = _sprite.texture.GetPixel(x, y);
            return pixel.a > 0;
        }
        catch (UnityException e)
        {
            Debug.LogError("Mask texture not readable, set your sprite to Texture Type 'Advanced' and check 'Read/Write Enabled': " + e);
            Destroy(this);
            return false;
        }
    }
}

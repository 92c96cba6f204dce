/*
 * Lets UI raycasts hit this Image only where the mask sprite's texel has alpha above zero. The
 * screen point is measured from the rect's bottom-left corner and mapped onto the sprite's texture
 * rect. For Sliced images the borders stay at pixel size and only the centre is scaled; other
 * types are stretched proportionally. An unreadable texture logs an error and removes this
 * component.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Complements masking based on pixel alpha values. This script goes on the UI element with the Mask component.
/// </summary>

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Image))]
public class RaycastMask : MonoBehaviour, ICanvasRaycastFilter
{
    private Image _image;
    private Sprite _sprite;
    public Sprite sprite;

    // Use this for initialization
    void Start()
    {
        _image = GetComponent<Image>();
        _sprite = sprite;
    }

    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        // Without an assigned sprite, the Image's current sprite is read again on every query.
        if (sprite == null)
        {
            _sprite = _image.sprite;
        }

        RectTransform t = (RectTransform)transform;
        Vector2 local;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, sp, eventCamera, out local);
        // This shifts the point from pivot-relative to corner-relative: with pivot (0.5, 0.5) on a
        // 100x40 rect, local (0, 0) becomes (50, 20).
        var lp = new Vector2(local.x + t.pivot.x * t.rect.width, local.y + t.pivot.y * t.rect.height);

        var spriteRect = _sprite.textureRect;
        var r = t.rect;
        int x = 0;
        int y = 0;
        switch (_image.type)
        {
            case Image.Type.Sliced:
                var border = _sprite.border;
                if (lp.x < border.x)
                {
                    x = Mathf.FloorToInt(spriteRect.x + lp.x);
                }
                else if (lp.x > r.width - border.z)
                {
                    // In the right border, the point counts back from the sprite's right edge by
                    // its distance to the rect's right edge.
                    x = Mathf.FloorToInt(spriteRect.x + spriteRect.width - (r.width - lp.x));
                }
                else
                {
                    // Centre strip example: rect width 200, borders 10 and 10, sprite width 64 at
                    // x 0. Then lp.x 105 maps to 10 + (95 / 180) * 44 ≈ 33.2, floored to 33.
                    x = Mathf.FloorToInt(spriteRect.x + border.x + (((lp.x - border.x) / (r.width - border.x - border.z)) * (spriteRect.width - border.x - border.z)));
                }
                if (lp.y < border.y)
                {
                    y = Mathf.FloorToInt(spriteRect.y + lp.y);
                }
                else if (lp.y > r.height - border.w)
                {
                    y = Mathf.FloorToInt(spriteRect.y + spriteRect.height - (r.height - lp.y));
                }
                else
                {
                    y = Mathf.FloorToInt(spriteRect.y + border.y + (((lp.y - border.y) / (r.height - border.y - border.w)) * (spriteRect.height - border.y - border.w)));
                }
                break;
            default:
                x = Mathf.FloorToInt(spriteRect.x + spriteRect.width * lp.x / r.width);
                y = Mathf.FloorToInt(spriteRect.y + spriteRect.height * lp.y / r.height);
                break;
        }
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

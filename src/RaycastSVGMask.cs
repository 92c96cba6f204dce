/*
 * Filters UI raycasts on an SVGImage by the alpha of the assigned sprite. The SVGImage supplies
 * only the image type; the sprite field alone is sampled. The hit point is measured from the
 * rect's bottom-left corner and mapped to a texel: Sliced keeps borders at pixel size and scales
 * the centre, other types scale proportionally. Alpha above zero counts as a hit, and an
 * unreadable texture logs and removes the component.
 */
using UnityEngine;
using SVGImporter;
/// <summary>
/// Complements masking based on pixel alpha values. This script goes on the UI element with the Mask component.
/// </summary>
[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(SVGImage))]
public class RaycastSVGMask : MonoBehaviour, ICanvasRaycastFilter
{
    private SVGImage _image;
    private Sprite _sprite;
    public Sprite sprite;

    // Use this for initialization
    void Start()
    {
        _image = GetComponent<SVGImage>();
        _sprite = sprite;
    }

    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        RectTransform t = (RectTransform)transform;
        Vector2 local;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, sp, eventCamera, out local);
        // Adding pivot times size turns pivot-relative coordinates into distances from the
        // bottom-left corner.
        var lp = new Vector2(local.x + t.pivot.x * t.rect.width, local.y + t.pivot.y * t.rect.height);

        var spriteRect = _sprite.textureRect;
        var r = t.rect;
        int x = 0;
        int y = 0;
        switch (_image.type)
        {
            case SVGImage.Type.Sliced:
                var border = _sprite.border;
                if (lp.x < border.x)
                {
                    x = Mathf.FloorToInt(spriteRect.x + lp.x);
                }
                else if (lp.x > r.width - border.z)
                {
                    // Right border: the distance to the rect's right edge is measured back from
                    // the sprite's right edge.
                    x = Mathf.FloorToInt(spriteRect.x + spriteRect.width - (r.width - lp.x));
                }
                else
                {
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
                    // Vertical centre example: rect height 100, borders y 8 and w 12, sprite
                    // height 40 at y 0. Then lp.y 50 gives 8 + (42 / 80) * 20 = 18.5, floored to
                    // 18.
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
            // Only this component is removed, so later raycasts are no longer filtered by alpha.
            Destroy(this);
            return false;
        }
    }
}

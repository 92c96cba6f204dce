using UnityEngine;

namespace Gesturator
{
  /// <summary>
  /// One point of the swipe pad. Its gesture code is the path that ends on it: one digit for a first
  /// leg from the centre, two digits for a second leg from the leaf of the first digit.
  /// </summary>
  public class GesturatorLeaf : MonoBehaviour
  {
    public int gesture;
    public bool selected;
    public SVGImporter.SVGImage image;
    public Color allowedColor = Color.white;
    public Color disallowedColor = new Color(1f, 1f, 1f, 0.3f);
    public Color pathColor = new Color(0.4f, 0.9f, 1f, 1f);
    [System.NonSerialized]
    public GesturatorRoot gesturator;

    public void setParent(GesturatorRoot parent)
    {
      gesturator = parent;
    }

    /// <summary>
    /// Whether the gesture ending on this leaf is allowed now; a code missing from the table never is.
    /// </summary>
    public virtual bool isAllowed()
    {
      Gesture g = GesturatorRoot.find(gesture);
      return g != null && g.isAllowed;
    }

    /// <summary>
    /// Marks the leaf as drawn; the colour shows at once.
    /// </summary>
    public void setInPath()
    {
      selected = true;
      setColor(pathColor);
    }

    public void setColor(Color color)
    {
      if (image != null)
        image.color = color;
    }
  }
}

using System.Collections.Generic;
using Beldera.JSONBase;
using Gesturator;

namespace SkillVisualiser
{
  /// <summary>
  /// A node of the trick tree: a gesture, its tricks, its child gestures and the leaf that shows it.
  /// </summary>
  public class SkillGesture
  {
    public Gesture gesture;
    public UIGesture UI;
    public SkillGesture parent;
    public float rotation;
    public SkillGesture[] childrens = new SkillGesture[0];
    public List<TrickInfo> tricks = new List<TrickInfo>();

    public bool locked
    {
      get { return gesture.resolveLocked(); }
    }

    /// <summary>
    /// Tricks of this gesture and of the gestures below it.
    /// </summary>
    public int getTrickCount()
    {
      int count = tricks.Count;
      foreach (SkillGesture child in childrens)
        count += child.getTrickCount();
      return count;
    }

    public int getPurchasedTrickCount()
    {
      int count = 0;
      foreach (TrickInfo trick in tricks)
      {
        if (trick.userData > 0)
          count++;
      }
      foreach (SkillGesture child in childrens)
        count += child.getPurchasedTrickCount();
      return count;
    }

    public int GetLevelsToRoot()
    {
      int levels = 0;
      for (SkillGesture p = parent; p != null; p = p.parent)
        levels++;
      return levels;
    }
  }
}

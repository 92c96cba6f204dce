using UnityEngine;
using UnityEngine.UI;

namespace SkillVisualiser
{
  /// <summary>
  /// The leaf of one gesture in the trick tree: its button, lock and challenge marks, and the colour
  /// of its state, redrawn whenever its gesture or one of its flags is set.
  /// </summary>
  public class UIGesture : MonoBehaviour
  {
    public int id;
    public Button rootButton;
    public GameObject @lock;
    public GameObject challengeIcon;
    public Graphic background;
    public Color normalColor = Color.white;
    public Color pathColor = new Color(0.4f, 0.9f, 1f, 1f);
    public Color highlightColor = new Color(1f, 0.8f, 0.2f, 1f);
    public Transform rootForChilds;
    [System.NonSerialized]
    private SkillGesture leaf;
    public UIGesture[] childs = new UIGesture[0];

    private bool _inPath, highlighted, inChallenge;

    public SkillGesture gestureLeaf
    {
      get { return leaf; }
      set { leaf = value; redraw(); }
    }

    public bool inPath
    {
      get { return _inPath; }
      set { _inPath = value; redraw(); }
    }

    public bool Highlithed
    {
      get { return highlighted; }
      set { highlighted = value; redraw(); }
    }

    public bool InChallenge
    {
      get { return inChallenge; }
      set { inChallenge = value; redraw(); }
    }

    void redraw()
    {
      if (@lock != null)
        @lock.SetActive(gestureLeaf != null && gestureLeaf.locked);
      if (challengeIcon != null)
        challengeIcon.SetActive(inChallenge);
      if (background != null)
        background.color = _inPath ? pathColor : highlighted ? highlightColor : normalColor;
    }
  }
}

/*
 * Tutorial versions of the gesture tree that always report themselves allowed. The root reads its
 * pointer from a RectTransform instead of the mouse and draws no gizmos. Start loads every gesture
 * from the database, scales the root, attaches and deselects each leaf, and recomputes the point
 * size now and on every scaler size change. end acts only outside the END phase: it marks each
 * leaf and the root as in path and fades them to 30% white over one second of real time.
 */
using Beldera.JSONBase;
using UnityEngine;

namespace Gesturator
{
  public class GesturatorTutorialLeaf : GesturatorLeaf {
    public override bool isAllowed()
    {
      return true;
    }
  }

  public class GesturatorTutorialRoot : GesturatorRoot {
    public RectTransform mousePosition;

    public override bool isAllowed() 
    {
      return true;
    }

    public override Vector2 getMousePosition()
    {
      return mousePosition.position;
    }

    public override void OnDrawGizmos()
    {
    }

    void Start()
    {
      gestures = JSONBaseManager.getDatabase<Gesture>().ToArray();

      if (root != null)
        root.localScale = new Vector3(gesturatorSize, gesturatorSize, gesturatorSize);
      
      tutorial = FindObjectOfType<GuiTutorialFinger>();

      gesturator = this;
      if (leafs != null)
      {
        foreach (GesturatorLeaf leaf in leafs)
        {
          leaf.setParent(this);
          leaf.selected = false;
        }
      }

      countPointSize();
      GesturatorScaler.OnGesturatorScaleChange += countPointSize;

      isAllowed();
    }

    public override void end()
    {
      if (phase != GestPhase.END) 
      {
        phase = GestPhase.END;
        actualGesture = gesture;
        for (int i = 0; i < gestureLeafs.Length; i++) 
        {
          gestureLeafs[i].setInPath();
          // After the loop, actualGesture is the gesture of the last leaf in gestureLeafs, or the
          // root's own gesture if the array is empty.
          actualGesture = gestureLeafs[i].gesture;
          gAnimator.addAnimation(gestureLeafs[i].transform, new ValueAnimator.SvgColor(new Color(1f, 1f, 1f, 0.3f)), 1f, null, 0f, null, ValueAnimator.TimeType.RealTime); 
        }

        gAnimator.addAnimation(transform, new ValueAnimator.SvgColor(new Color(1f, 1f, 1f, 0.3f)), 1f, null, 0f, null, ValueAnimator.TimeType.RealTime); 
        setInPath();
      }
    }

  }
}

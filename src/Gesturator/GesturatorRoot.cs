using Beldera;
using Beldera.JSONBase;
using Beldera.Terrain;
using UnityEngine;
using ValueAnimator;

namespace Gesturator
{
  /// <summary>
  /// The swipe pad. A touch puts its centre under the finger, the finger's path through the leaves
  /// spells a gesture code, and on release the gesture with that code goes to the runner if its rules
  /// allow it at the check positions ahead of the runner.
  /// </summary>
  public class GesturatorRoot : GesturatorLeaf
  {
    public static Gesture[] gestures;
    public static GesturatorRoot userGesturator;

    public MotionControl mc;
    [System.NonSerialized]
    public CheckPosition[] checkPositions = { new CheckPosition(), new CheckPosition() };
    [System.NonSerialized]
    public TerrainMatcher tm;
    public int direction = -1;
    public Transform root;
    public float gesturatorSize = 1;
    /// <summary>
    /// Radius of a point in screen pixels at size 1.
    /// </summary>
    public float pointSize = 50;
    public GuiTutorialFinger tutorial;
    public GesturatorLeaf[] leafs;
    [System.NonSerialized]
    public GesturatorLeaf[] gestureLeafs = new GesturatorLeaf[0];
    public GestPhase phase = GestPhase.END;
    public int actualGesture;
    public ValAnimator gAnimator;
    public bool gestBlockedByTutorial;
    public bool gestEnabled = true;
    public float bigPointRadius;

    private CheckPosition ahead = new CheckPosition();
    private bool pressed;
    private int laidOutDirection;

    public void Awake()
    {
      if (gAnimator == null)
        gAnimator = ValAnimator.GetDefault();
    }

    void Start()
    {
      gestures = JSONBaseManager.getDatabase<Gesture>().ToArray();
      userGesturator = this;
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
      setHiddenImmediate();
      isAllowed();
    }

    public void OnDisable()
    {
      pressed = false;
      if (phase != GestPhase.END)
      {
        phase = GestPhase.END;
        setDrawing(false);
        setHiddenImmediate();
      }
    }

    public void OnDestroy()
    {
      GesturatorScaler.OnGesturatorScaleChange -= countPointSize;
      if (userGesturator == this)
        userGesturator = null;
    }

    public void Update()
    {
      if (mc != null)
      {
        direction = (int)mc.direction;
        if (tm == null && mc.terrain != null)
          tm = new TerrainMatcher(mc.terrain, mc.col, mc);
      }
      else if (userGesturator != null && userGesturator != this)
      {
        direction = userGesturator.direction;
      }
      if (direction != laidOutDirection)
        countPointSize();

      // Other pads (the tutorial's) are drawn by their own pointer while enabled.
      bool down = gestEnabled && !gestBlockedByTutorial &&
                  (userGesturator != this || Input.touchCount > 0 || Input.GetMouseButton(0));
      if (down && !pressed)
        begin();
      else if (down && phase != GestPhase.END)
        move();
      else if (!down && pressed && phase != GestPhase.END)
        end();
      pressed = down;
    }

    public static Gesture find(int code)
    {
      for (int i = 0; gestures != null && i < gestures.Length; i++)
      {
        if (gestures[i].gesture == code)
          return gestures[i];
      }
      return null;
    }

    /// <summary>
    /// Point radius from the stored pad size, and the leaves laid out as GuiTutorialFinger draws
    /// them: the first digit turns 45° per step from up, mirrored by the run direction, at two radii;
    /// a second digit turns the next leg 45° per step around the first, one and a half radii further.
    /// </summary>
    public void countPointSize()
    {
      // The scale event is static: a pad gone without OnDestroy leaves itself here.
      if (this == null)
      {
        GesturatorScaler.OnGesturatorScaleChange -= countPointSize;
        return;
      }
      bigPointRadius = pointSize * gesturatorSize * GesturatorScaler.Scale;
      laidOutDirection = direction;
      if (leafs == null)
        return;
      foreach (GesturatorLeaf leaf in leafs)
      {
        int[] digits = CaMath.intToDigits(leaf.gesture);
        float angle = direction * 45f * (digits[0] - 1) + 90f;
        Vector3 offset = Quaternion.Euler(0, 0, angle) * (Vector3.right * 2f * bigPointRadius);
        if (digits.Length > 1)
          offset += Quaternion.Euler(0, 0, angle - direction * 45f + direction * 45f * (digits[1] - 1)) * (Vector3.right * 1.5f * bigPointRadius);
        leaf.transform.position = transform.position + offset;
      }
    }

    /// <summary>
    /// Resolves every gesture at the current check positions; true when any is allowed.
    /// </summary>
    public override bool isAllowed()
    {
      updateCheckPositions();
      bool any = false;
      for (int i = 0; gestures != null && i < gestures.Length; i++)
      {
        gestures[i].setContext(this);
        gestures[i].resolveIfAllowed();
        any |= gestures[i].isAllowed;
      }
      return any;
    }

    /// <summary>
    /// The runner's column now, and while it runs the next column in its direction at the height
    /// predicted there; standing, both entries are the same object, so it is tested once.
    /// </summary>
    void updateCheckPositions()
    {
      if (mc == null)
        return;
      CheckPosition now = checkPositions[0];
      now.stateHash = mc.actualState;
      now.step = mc.stepCorrected;
      now.height = mc.floor;
      ahead.stateHash = mc.actualState;
      ahead.step = CollisionResolver.normalizeStep(now.step + direction);
      ahead.height = mc.terrain != null && mc.terrain.predictedTerrain != null ? mc.terrain.predictedTerrain[ahead.step] : now.height;
      checkPositions[1] = mc.isRunning ? ahead : now;
    }

    public virtual Vector2 getMousePosition()
    {
      return Input.touchCount > 0 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;
    }

    void begin()
    {
      phase = GestPhase.BEGIN;
      transform.position = getMousePosition();
      gestureLeafs = new GesturatorLeaf[0];
      isAllowed();
      setColor(allowedColor);
      if (leafs != null)
      {
        foreach (GesturatorLeaf leaf in leafs)
        {
          leaf.selected = false;
          leaf.setColor(leaf.isAllowed() ? leaf.allowedColor : leaf.disallowedColor);
        }
      }
      setDrawing(true);
    }

    /// <summary>
    /// Adds the nearest leaf under the pointer that continues the path: a one-digit leaf after the
    /// centre, then a leaf whose first digit is the last leaf's code.
    /// </summary>
    void move()
    {
      phase = GestPhase.MOVING;
      Vector2 pointer = getMousePosition();
      int last = gestureLeafs.Length > 0 ? gestureLeafs[gestureLeafs.Length - 1].gesture : 0;
      GesturatorLeaf next = null;
      float nearest = bigPointRadius;
      for (int i = 0; leafs != null && i < leafs.Length; i++)
      {
        if (leafs[i].selected || (last == 0 ? leafs[i].gesture >= 10 : leafs[i].gesture / 10 != last))
          continue;
        float distance = Vector2.Distance(pointer, leafs[i].transform.position);
        if (distance <= nearest)
        {
          nearest = distance;
          next = leafs[i];
        }
      }
      if (next != null)
      {
        next.setInPath();
        System.Array.Resize(ref gestureLeafs, gestureLeafs.Length + 1);
        gestureLeafs[gestureLeafs.Length - 1] = next;
      }
    }

    /// <summary>
    /// The finger is lifted: the last leaf of the path names the gesture (the centre alone names
    /// none), which goes to the runner when allowed.
    /// </summary>
    public virtual void end()
    {
      if (phase == GestPhase.END)
        return;
      phase = GestPhase.END;
      actualGesture = gestureLeafs.Length > 0 ? gestureLeafs[gestureLeafs.Length - 1].gesture : gesture;
      setInPath();
      setDrawing(false);
      hand(actualGesture, false);
      setHiddenImmediate();
    }

    /// <summary>
    /// A replayed gesture: handed to the runner as recorded, without the pad and its rules.
    /// </summary>
    public void SetForceGesture(int code)
    {
      actualGesture = code;
      hand(code, true);
    }

    bool hand(int code, bool forced)
    {
      Gesture g = find(code);
      if (g == null || mc == null)
        return false;
      isAllowed();
      if (!g.isAllowed && !forced)
        return false;
      GesturatorRecorder.add(code);
      mc.newGesture(g);
      return true;
    }

    void setDrawing(bool drawing)
    {
      if (mc != null && mc.mp != null)
        mc.mp.SetBool(mc.mp.drawingGesture, drawing);
    }

    public void setHiddenImmediate()
    {
      setColor(Color.clear);
      if (leafs == null)
        return;
      foreach (GesturatorLeaf leaf in leafs)
      {
        leaf.selected = false;
        leaf.setColor(Color.clear);
      }
    }

    public virtual void OnDrawGizmos()
    {
      for (int i = 0; leafs != null && i < leafs.Length; i++)
        Gizmos.DrawWireSphere(leafs[i].transform.position, bigPointRadius);
    }
  }
}

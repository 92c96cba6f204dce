/*
 * Shows a finger hint over a falling part the player could touch, and slows game time to zero
 * while it is shown. OnEnable starts polling Resolve every 0.1 s, but only if enough time has
 * passed since the last recorded touch. Resolve scans the columns ahead of the player and, on a
 * match, stores the part, stops polling and shows the finger. Update then keeps the followed
 * object over the part each frame. A touch on that part restores time, hides the finger and, while
 * under maxHints, schedules the next poll.
 */
using UnityEngine;
using System;

public class CubeTouchHint : MonoBehaviour
{
	public CanvasGroup finger;
	public Transform followedObject;
	public GameObject text;

	/// <summary>
	/// Indexed by distance i in Resolve, so it needs at least maxDistanceLimit entries; x and y are
	/// exclusive lower and upper height bounds.
	/// </summary>
	public Vector2[] heightLimitsByDistance;
	public Vector2 offset;

    public int minDistanceLimit = 1;
    public int maxDistanceLimit = 5;

    public int maxHints = 10;
    public float minTimeToNextHint = 10;

	/// <summary>
	/// Seconds between hint sessions; the default is 2*24*3600 = 172800, which is two days.
	/// </summary>
	public int timeFromLastTouch = 2*24*3600;

	public float bulletTimeTransDuration = 0.5f;
	public float fingerStartSize = 1.2f;

	//specific cube for showing
	private GuiSceneObjectFollow follower;
	private TerrainGenerator terrain;
	private PredictionCircleTerrainScanner scanner;
	private MotionControl mc;
	private ActiveColumns columns;
	//data
	private PartHandler actualPart;
	private Vector2 partAverrage;
	private int sessionHintCount;
	private static bool _timeLoaded = false;
	private static DateTime _lastTimeHint;

	public static DateTime LastTimeHint
	{
		get
		{
			if(!_timeLoaded)
			{
				// The stored value is a file-time string; a missing key parses as 0, the earliest
				// file time, so the gap check in OnEnable passes.
				_lastTimeHint = DateTime.FromFileTime(Int64.Parse(PlayerPrefs.GetString("lasttouchpart", "0") ) );
				_timeLoaded = true;
			}
			return _lastTimeHint;
		}
		set
		{
			PlayerPrefs.SetString("lasttouchpart", value.ToFileTime().ToString());
			_lastTimeHint = value;
		}
	}
	public void OnEnable()
	{

		this.follower = this.finger.GetComponent<GuiSceneObjectFollow>();
		this.terrain = Level.Instance.terrain;
		this.mc = Level.Instance.Mc;
		this.scanner = mc.GetComponent<PredictionCircleTerrainScanner>();
		this.columns = ActiveColumns.getInstance();

		if (this.follower == null || this.terrain == null || this.mc == null || this.scanner == null)
		{
			Debug.LogError(
				string.Format(
					"Failed to initialize CubeTouchHint. Some of references is null.",
					this.follower == null
				)
			);
            this.gameObject.SetActive(false);
            return;
		}

		// The gap is measured from today's midnight and taken as an absolute value, so a stored
		// time in the future also counts as a gap.
		if(Mathf.Abs((float)(Facebook.Unity.Utilities.TotalSeconds(DateTime.Today) - Facebook.Unity.Utilities.TotalSeconds(CubeTouchHint.LastTimeHint))) > timeFromLastTouch)
		{
			this.InvokeRepeating("Resolve", 0.1f, 0.1f);
		}
		LevelOperations.Instance.subscribe<PartTouched>(this.Touched);
	}

	public void OnDisable()
	{
		LevelOperations.Unsubscribe<PartTouched>(this.Touched);
	}
		
	public void Update()
	{
		if (this.actualPart == null)
		{
			return;
		}
		this.CalculateTuchPosition();
	}

	private void Touched(PartTouched data)
	{
		// Any part touch resets the timestamp, not only a touch on the hinted part.
		CubeTouchHint.LastTimeHint = DateTime.Now;
		if(data.part == this.actualPart)
		{
			TimeScaler.resetToGameTime(this.bulletTimeTransDuration, false);
			this.finger.gameObject.SetActive(false);
			// CancelInvoke with no argument stops every pending invoke on this behaviour,
			// including a queued Resolve, before a fresh poll is scheduled.
			this.CancelInvoke();
			this.actualPart = null;
			sessionHintCount++;
			if(sessionHintCount < maxHints)
			{
				this.InvokeRepeating("Resolve", this.minTimeToNextHint, 0.1f);
			}
			if(this.text != null)
			{
				this.text.SetActive(false);
			}

		}

	}

	public void CheckIfHightlight()
	{

		if (this.actualPart != null)
		{
			// A part that already stays or has passed can no longer be touched, so it is handled
			// as if touched; otherwise the finger pulse is replayed from fingerStartSize down to 1
			// over 0.3 s of real time.
			if(this.actualPart.stay || this.actualPart.isPassed())
			{
				this.Touched(new PartTouched(this.actualPart));
			}
			else
			{
				this.finger.transform.localScale = Vector3.one * this.fingerStartSize;
				ValueAnimator.ValAnimator.GetDefault().addAnimation(this.finger.transform, new ValueAnimator.Scale(Vector3.one), 0.3f, null, 0.0f, null, ValueAnimator.TimeType.RealTime);
			}

		}

	}
    
	private void SetPartHandler(PartHandler handler)
	{
		// Averages the part's curve points for its current rotation, giving the anchor the finger
		// is placed over.
		Vector2[] curve = handler.part.vectors[handler.rotation];

		Vector2 averrage = Vector2.zero;

		for(int i = 0; i < curve.Length; i++)
		{
			averrage += curve[i];
		}

		averrage = new Vector2(averrage.x / curve.Length, averrage.y / curve.Length);

		this.actualPart = handler;
		this.partAverrage = averrage;
	}

	private void CalculateTuchPosition()
	{
		// The average x is a length along the circle, converted to an angle and subtracted from
		// the part's angle; the 0.5 and the offset raise the finger above the part's average
		// height.
		float angle = CollisionResolver.getPositionAngle(this.actualPart.position) - CollisionResolver.lengthToAngle * (this.partAverrage.x + this.offset.x);
		float height = this.actualPart.transform.position.y + this.partAverrage.y + 0.5f + this.offset.y;
		this.followedObject.position = new RoundVector(angle, height).GetVector();
	}

    public void Resolve()
    {
		if(!TutorialManager.instance.tutorialDone)
		{
			return;
		}
		if(LevelStats.Instance.gamePhase != GamePhases.Playing)
		{
			return;
		}
		// Skips polling while game time differs from the engine time scale, which happens during a
		// slow-motion transition.
		if(!Mathf.Approximately(TimeScaler.Instance.gameTime, Time.timeScale))
        {
            return;
        }
        // With the defaults this checks columns 1 to 4 ahead of the player, in the player's
        // direction of travel.
        for (int i = minDistanceLimit; i < maxDistanceLimit; i++)
		{
			int step = CollisionResolver.normalizeStep( mc.stepCorrected + i * (int)mc.direction);
			ColumnQueue queue = this.columns.activeFallings[step];
			PartHandler handler = queue.Peek();
			if (handler != null)
			{
				// Skips a part that also heads the column under the player or either neighbour
				// column, since that part is already beside the player.
				if (this.columns.activeFallings[mc.stepCorrected].Peek() == handler
					|| this.columns.activeFallings[CollisionResolver.normalizeStep(mc.stepCorrected + 1)].Peek() == handler
					|| this.columns.activeFallings[CollisionResolver.normalizeStep(mc.stepCorrected - 1)].Peek() == handler)
				{
					continue;
				}
				// The part's height is measured above the predicted terrain at that column,
				// adjusted by the fake floor count, then tested against the window for distance i.
				float height = handler.transform.position.y - scanner.predictedTerrain[step] + terrain.fakeFloorCount;
				if (height > heightLimitsByDistance[i].x && height < heightLimitsByDistance[i].y && !handler.isPassed())
				{
					this.SetPartHandler(queue.Peek());
					this.CancelInvoke("Resolve");
					this.finger.alpha = 0;
                    // The finger is hidden, then shown again after one 1/30 s real-time frame
                    // while time is ramped down to zero.
                    Invoker.InvokeDelayed(() => this.finger.alpha = 1, 1.0f/30.0f, TimeType.RealTime);
					TimeScaler.Instance.setTime(0, this.bulletTimeTransDuration, false);
					this.finger.transform.localScale = Vector3.one * this.fingerStartSize;
					this.finger.gameObject.SetActive(true);
					ValueAnimator.ValAnimator.GetDefault().addAnimation(this.finger.transform, new ValueAnimator.Scale(Vector3.one), 0.3f, null, 0.0f, null, ValueAnimator.TimeType.RealTime);
					return;
				}
			}
		}
		// No candidate was found, so any previously stored part is cleared and the finger does not
		// follow anything.
		this.actualPart = null;
	}
}

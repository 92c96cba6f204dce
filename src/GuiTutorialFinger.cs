/*
 * Shows a tutorial hint in which a finger image fades in at a canvas-relative start point and then
 * moves one step per entry of gestureParts around the tutorial gesture's big point radius.
 * showGesture sets up a run and starts moveGesture after a short real-time delay. Each move's
 * animation callback calls moveGesture again until the steps run out, and then slowHide fades the
 * finger. Game time is slowed during the hint and restored by resetTime on a Newgesture event,
 * while disable tears everything down at once.
 */
using UnityEngine;
using ValueAnimator;
using System;
using AdvancedInspector;
using Beldera;
using Gesturator;

public class GuiTutorialFinger : Singleton<GuiTutorialFinger> {
	private ValAnimator anim;
	public SVGImporter.SVGImage finger;
	public GesturatorTutorialRoot gesture;
	public RectTransform canvas;

	/// <summary>
	/// Indexed by the number of gesture steps minus one, so this holds the first-move radius for
	/// one-step and two-step gestures.
	/// </summary>
	public float[] firstRadiusMultiplier = new float[]{2.25f, 2.1f};
	public float secondRadiusMultiplier = 1.5f;

	[System.NonSerialized]
	public bool originalGesturator;

	public int testGesture;
	public float testTime;

	public Vector2 startPosition = new Vector2(0, 0.2f);

	private int[] gestureParts;
	private int phase;
	private float partSpeed;

	public bool interuptable = true;

	/// <summary>
	/// A value of -1 means there is nothing to replay; showGestureAgain only acts when this is 0 or
	/// more.
	/// </summary>
	public int waitingGesture = -1;

	// Use this for initialization
	void Start () {
		anim = ValAnimator.GetById("tutorial");
		interuptable = true;
		finger.gameObject.SetActive(false);
	}

	/// <summary>
	/// Runs on the Newgesture subscription made in showGesture, undoing its slowed time and
	/// unsubscribing itself so it runs once per hint.
	/// </summary>
	void resetTime() {
		TimeScaler.resetToGameTime();
		if (LevelOperations.Exists) {
			LevelOperations.Unsubscribe(typeof(Newgesture), resetTime);
		}
	}
	
	[Inspect]
	public void test() {
		Debug.Log("result is" + Quaternion.Euler(0, 0, 90) * (Vector2.right * 1));
		Debug.Log("result is" + Quaternion.Euler(0, 0, 45) * (Vector2.right * 1));
		showGesture(testGesture, testTime, true, 0, interuptable);
	}

	[Inspect]
	public void disable() {

		if (Level.Exists && GesturatorRoot.userGesturator != null) {
			GesturatorRoot.userGesturator.gestBlockedByTutorial = false;
		}
		interuptable = true;
		gesture.gestEnabled = false;
		gesture.setHiddenImmediate();
		gesture.phase = GestPhase.END;
		anim.resetAll();
		gesture.gAnimator.resetAll();
		finger.color = new Color(1, 1, 1, 0);
		finger.gameObject.SetActive(false);
	}

	protected virtual void updateGestureAllow(int count) {}

	public void showGesture(int gestureInt, float time, bool strict = true, float slowTime = 0, bool interuptable = true) {
		this.interuptable = interuptable;

		if (Level.Exists && GesturatorRoot.userGesturator != null) {
			GesturatorRoot.userGesturator.gestBlockedByTutorial = !interuptable;
		}

		if (LevelOperations.Exists) {
			LevelOperations.Instance.subscribe<Newgesture>(resetTime);
		}
		if(TimeScaler.Exists) {
			TimeScaler.Instance.setTime(slowTime);
		}

		if (strict) {
			waitingGesture = gestureInt;
		}

		anim.resetAll();

		gestureParts = CaMath.intToDigits(gestureInt);
		phase = 0;
		// A time of zero or less makes each move use testTime instead.
		partSpeed = time <= 0 ? testTime : time;

		finger.gameObject.SetActive(true);
		finger.rectTransform.anchoredPosition = new Vector2(startPosition.x * canvas.rect.width, startPosition.y * canvas.rect.height);
		anim.addAnimation(finger.transform, new SvgColor(new Color(1, 1, 1, 1)), 0.3f);
		enableGesture();
		// Measured in real time, so the slowed time scale does not stretch this delay.
		Invoker.InvokeDelayed(moveGesture, 0.2f, TimeType.RealTime);
	}

	public void showGestureAgain(float after) {
		Invoker.InvokeDelayed(showGestureAgain, after, TimeType.RealTime);
	}

	public void showGestureAgain() {
		if (waitingGesture >= 0) {
			showGesture(waitingGesture, partSpeed);
		}
	}

	public void moveGesture() {

		if (phase >= gestureParts.Length) {
			return;
		}

		Vector3 newPosition = finger.transform.position;
		// With no user gesturator, the direction defaults to -1.
		int direction = GesturatorRoot.userGesturator == null ? -1 : GesturatorRoot.userGesturator.direction;
		if (phase == 0) {
			if (gestureParts[0] == 0) {
				newPosition += Vector3.zero;
			} else {
				// Angles go in 45° steps from straight up. For example, with direction -1 and a
				// first step of 3, the angle is -1*360*2/8 + 90 = 0, so the finger moves right by
				// the first radius.
				newPosition += Quaternion.Euler(0, 0,
					direction * 360 * (gestureParts[0]-1)/8f + 90) * (Vector3.right * firstRadiusMultiplier[gestureParts.Length - 1] * gesture.bigPointRadius);
			}
		} else {
			// The second angle is the first step's angle turned back 45° in the gesture direction,
			// plus the second step's own 45° steps, applied at the shorter second radius.
			newPosition += Quaternion.Euler(0, 0,
				direction * 360 * (gestureParts[0]-1)/8f + 90 - direction * 45 + direction * 360 * (gestureParts[1]-1)/8f) * (Vector3.right * secondRadiusMultiplier * gesture.bigPointRadius);
		}
		phase ++;

		// Each move's completion callback chains the next move, and after the last move slowHide
		// runs instead.
		if (phase < gestureParts.Length) {
			anim.addAnimation(finger.transform, new Position(newPosition), partSpeed, moveGesture, ReplaceType.Decline, null, ValueAnimator.TimeType.RealTime);
		} else {
			anim.addAnimation(finger.transform, new Position(newPosition), partSpeed, slowHide, ReplaceType.Decline, null, ValueAnimator.TimeType.RealTime);
		}

	}

	/// <summary>
	/// Frees user gestures but only fades the finger to 10% opacity over 3 s, so it stays active
	/// until disable.
	/// </summary>
	private void slowHide() {

		if (GesturatorRoot.userGesturator != null) {
			GesturatorRoot.userGesturator.gestBlockedByTutorial = false;
		}
		interuptable = true;
		anim.addAnimation(finger.transform, new SvgColor(new Color(1, 1, 1, 0.1f)), 3, null, 0, null, ValueAnimator.TimeType.RealTime);

	}

	private void enableGesture() {
		gesture.gestEnabled = true;
	}

}

using UnityEngine;

// Owns Time.timeScale: slow motion and bullet time move it to a target scale over a transition
// (real time unless scaledTransition), resetToGameTime brings it back to gameTime. Also holds the
// terrain clock (0 = frozen), the environment clock and the physics step.
public class TimeScaler : Singleton<TimeScaler>
{
	public float gameTime = 1f;
	public float terrainTimeScale = 1f;
	public float enviromentTimeScale = 1f;

	private float from = 1f;
	private float to = 1f;
	private float duration;
	private float elapsed;
	private bool scaledTransition;
	private bool transiting;

	public static float enviromentDeltaTime
	{
		get { return Time.deltaTime * Instance.enviromentTimeScale; }
	}

	public void setTime(float scale, float transition = 0f, bool scaledTransition = false)
	{
		from = Time.timeScale;
		to = scale;
		duration = transition;
		elapsed = 0f;
		this.scaledTransition = scaledTransition;
		transiting = transition > 0f;
		if (!transiting)
		{
			Time.timeScale = scale;
		}
	}

	public static void resetToGameTime(float transition = 0f, bool scaledTransition = false)
	{
		Instance.setTime(Instance.gameTime, transition, scaledTransition);
	}

	public static void setTerrainSpeed(float speed)
	{
		Instance.terrainTimeScale = speed;
	}

	// Sets the game time itself and applies it at once, ending any transition.
	public static void setForceTime(float time)
	{
		Instance.gameTime = time;
		Instance.transiting = false;
		Time.timeScale = time;
	}

	public static void SetFixedDelta(float delta)
	{
		Time.fixedDeltaTime = delta;
	}

	private void Update()
	{
		if (!transiting)
		{
			return;
		}
		elapsed += scaledTransition ? Time.deltaTime : Time.unscaledDeltaTime;
		float t = Mathf.Clamp01(elapsed / duration);
		Time.timeScale = Mathf.Lerp(from, to, t);
		transiting = t < 1f;
	}
}

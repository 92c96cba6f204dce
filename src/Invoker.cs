using System.Collections;
using UnityEngine;

// Runs a callback once after a delay, in real (unscaled) or game (scaled) time. Created on demand
// and kept across scene loads, so callers' own objects need not stay active.
public class Invoker : Singleton<Invoker>
{
	public static void InvokeDelayed(Invokable fn, float delay, TimeType t = TimeType.RealTime)
	{
		Instance.StartCoroutine(InvokeAfter(fn, delay, t));
	}

	private static IEnumerator InvokeAfter(Invokable fn, float delay, TimeType t)
	{
		if (t == TimeType.RealTime)
		{
			yield return new WaitForSecondsRealtime(delay);
		}
		else
		{
			yield return new WaitForSeconds(delay);
		}
		// A callback on a component destroyed meanwhile is dropped, as the engine's own Invoke does.
		Object owner = fn.Target as Object;
		if (!(fn.Target is Object) || owner != null)
		{
			fn();
		}
	}
}

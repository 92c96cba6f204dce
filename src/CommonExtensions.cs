/*
 * Extensions for naming a delegate in log lines and comparing floats with Unity's tolerance.
 */
using System;
using UnityEngine;

public static class CommonExtensions
{
	// "Type.Method" of a delegate, for log lines.
	public static string GetDelegateName(this Delegate d)
	{
		if (d == null)
		{
			return "null";
		}
		// A method with no declaring type yields just the method name.
		return (d.Method.DeclaringType != null ? d.Method.DeclaringType.Name + "." : string.Empty) + d.Method.Name;
	}

	public static bool Approximately(this float a, float b)
	{
		return Mathf.Approximately(a, b);
	}
}

/*
 * Progress callbacks taking a message and a float; the cancelable form returns a bool to the
 * caller.
 */
using UnityEngine;
namespace DigitalOpus.MB.Core{
	public delegate void ProgressUpdateDelegate(string msg, float progress);

	public delegate bool ProgressUpdateCancelableDelegate(string msg, float progress);
}

/*
 * Interface that exposes a single read-only float Time.
 */
using UnityEngine;

public interface IChanges {
	float Time {get;}
}

/*
 * Internal interface with a single parameterless touch method.
 */
using UnityEngine;

internal interface ITouchable {
	void touch();
}

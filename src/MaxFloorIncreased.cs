/*
 * Event carrying the new deepest floor, raised only when it grows.
 */
using UnityEngine;

public class MaxFloorIncreased : BelderaEvent<MaxFloorIncreased>
{
	public int floor;
}

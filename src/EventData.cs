/*
 * Pairs a GameObject with any extra arguments passed to an event.
 */
using UnityEngine;

public class EventData : IBelderaEvent
{
	public GameObject obj;
	public object[] data;
	
	public EventData(GameObject obj, params object[] data)
	{
		this.obj = obj;
		this.data = data;
	}
}

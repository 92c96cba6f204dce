/*
 * Serializable UnityEvent with an int argument, so listeners can be assigned in the inspector.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class OnWheelChange : UnityEvent<int>
{
}

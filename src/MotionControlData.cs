/*
 * Serializable bundle of movement settings and state: angles, step position, direction, gravity,
 * hand and foot snapping, alignment data, speed and kinetic flags, and smoothed falling values.
 */
using UnityEngine;

[System.Serializable]
public struct MotionControlData {
		public float positionAngle;
		public float stepPosition;
		public MotionControl.Direction direction;
		public float directionAngle;
		public bool correctAngle;
		public float footsOrder;
		public bool isRunning;
		public bool gravity;
		public bool snapHands;
		public bool snapFoots;
		public Alignator alignData;
		public bool kineticSpeed;
		public bool forceKinetic;
		public float speed;
		public bool newgesture;
		public float distanceToGround;
		public float fallingTimeSmoothed;
		public bool inFallSmoothed;
		public bool syncSpeed;
}

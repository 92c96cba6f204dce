/*
 * Abstract base for scanners that need a MotionControl on the same object. OnEnable allocates
 * structure with steps entries, fetches MotionControl, and takes the player from the Level
 * singleton. Changing steps later has no effect until the component is re-enabled.
 */
using UnityEngine;
using AdvancedInspector;

[RequireComponent(typeof(MotionControl))]
public abstract class CircleTerrainScanner : MonoBehaviour{
	[HideInInspector]
	public MotionControl mc;
	[ReadOnly()]
	public int playerPos;
	[Group("Nastaveni",1f,1f,0.0f,0.3f)]
	public int steps=5;
	[Group("Nastaveni")]
	public int maxheight=4;
	[Collection(true)]
	[Background(1,0,0,0)]
	[ReadOnly()]
	public int[] structure;
	[ReadOnly]
	public float distanceLow;
	[ReadOnly]
	public float distanceHigh;
	[ReadOnly]
	public float distanceEdge;
	[ReadOnly]
	public float distance;
	[ReadOnly]
	public float distanceBack;
	[ReadOnly]
	public bool forwardEdge;
	[ReadOnly]
	public bool backwardEdge;
	protected GameObject player;

	protected void OnEnable(){
		structure = new int[steps];
		mc = gameObject.GetComponent<MotionControl> ();
		player = Singleton<Level, DestroyOnLoad>.Instance.player;
	}
}

/*
 * Each frame, computes the mass-weighted average of worldCenterOfMass over this object's and its
 * children's Rigidbodies, and draws it as a red wire sphere.
 */
using UnityEngine;
using AdvancedInspector;
using PridaVia;

public class CenterOfMass : MonoBehaviour
{
	public Vector3 centerOfMass;

	private	Rigidbody[] parts;

	// Use this for initialization
	void Start ()
	{

	}

	void OnEnable ()
	{
		// Collected only on enable, so bodies added later are not counted.
		parts = GetComponentsInChildren<Rigidbody> ();
	}
	// Update is called once per frame
	void Update ()
	{
		centerOfMass = Vector3.zero;
		float tmass = 0f;
		for (int c = 0; c < parts.Length; c++) {
			centerOfMass += parts [c].worldCenterOfMass * parts [c].mass;
			tmass += parts [c].mass;
		}
		centerOfMass /= tmass;
	}


	void OnDrawGizmos ()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere (centerOfMass, 0.2f);
	}
}

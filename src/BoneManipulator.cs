/*
 * Applies a list of rotation overrides to humanoid bones in LateUpdate, which runs after animation
 * has posed them. Add mode rotates the bone by the angle on top of its current rotation, and
 * Overwrite sets its local Euler angles.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class BoneManipulationSetup
{
	public Vector3 angle;
	public Mode mode;
	public HumanBodyBones bone;

	public enum Mode
	{
		Add,
		Overwrite
	}
}

public class BoneManipulator : MonoBehaviour
{
	[SerializeField]
	public List<BoneManipulationSetup> manipulations;
	private Animator animator;
	/// <summary>
	/// Bone transforms are cached by list index on first use, so changing an entry's bone
	/// afterwards keeps the old cached transform.
	/// </summary>
	private Dictionary<int,Transform> bones=new Dictionary<int, Transform>();
	// Use this for initialization
	void Start ()
	{
		animator = GetComponent<Animator> ();
	}

	// Update is called once per frame
	void LateUpdate ()
	{
		for (int i = 0; i < manipulations.Count; i++) {
			BoneManipulationSetup m = manipulations [i];
			if (!bones.ContainsKey (i)) {
				bones.Add (i, animator.GetBoneTransform (m.bone));
			}
			Transform bone = bones [i];
			if (m.mode == BoneManipulationSetup.Mode.Add) {
				bone.Rotate (m.angle);
			} else {
				bone.localEulerAngles = m.angle;
			}
		}
	}
}

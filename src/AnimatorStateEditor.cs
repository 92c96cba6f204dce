using UnityEngine;

/// <summary>
/// Holds an Animator reference; its methods have no body.
/// </summary>
public class AnimatorStateEditor : MonoBehaviour
{
	public Animator animator;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// Has no effect when called.
	/// </summary>
	public void OnStateChange ()
	{
	}
}

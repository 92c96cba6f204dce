using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The menu's state machine: each operation leads to a view, names the operation that leaves that
/// view, plays its clip and runs its actions.
/// </summary>
public class MenuOperations : MonoBehaviour {

	[Serializable]
	public class Operation {
		public MenuOperation operation;
		public string view;
		public MenuOperation back;
		public Animation animation;
		public string clip;
		public int direction = 1;
		public UnityEvent actions = new UnityEvent();
	}

	public Operation[] operations = new Operation[0];
	public string viewName = "home";
	public MenuOperation backOperation = MenuOperation.HomeShow;

	/// <summary>
	/// An operation with no entry does nothing.
	/// </summary>
	public void InvokeOperation(MenuOperation operation) {
		foreach (Operation o in operations) {
			if (o.operation == operation) {
				viewName = o.view;
				backOperation = o.back;
				if (o.animation != null) {
					playAnim(o.animation, o.clip, o.direction);
				}
				o.actions.Invoke();
				return;
			}
		}
	}

	/// <summary>
	/// Plays the clip forwards (dir 1) from its start or backwards (dir -1) from its end.
	/// </summary>
	public void playAnim(Animation anim, string clip, int dir) {
		AnimationState state = anim[clip];
		state.speed = dir;
		state.time = dir < 0 ? state.length : 0;
		anim.Play(clip);
	}
}

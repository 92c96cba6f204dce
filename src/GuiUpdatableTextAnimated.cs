using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ValueAnimator;
using System;

/// <summary>
/// Visual changes that arrive while an animation runs are queued and played one batch per duration.
/// </summary>
public class GuiUpdatableTextAnimated : GuiUpdatableText {
	ValAnimator anim;

	public bool animating;

	public float duration = 0.5f;
	
	/// <summary>
	/// Waitng commands, means all commands which animate text appearance/disappearance until the text so far ends its duty
	/// </summary>
	private Queue<CommandContainer> waitingCommnad = new Queue<CommandContainer>();

	public void Start() {
		base.Start();
		anim = ValAnimator.GetById("gui");
	}

	/// <summary>
	/// Runs duration seconds after each batch, or once a hide has faded out. It starts the next
	/// queued batch or marks the animation as finished.
	/// </summary>
	private void animEnd() {
		if (waitingCommnad.Count != 0) {
			CommandContainer container = waitingCommnad.Dequeue();
			
			for (int i = 0; i < container.commands.Length; i++) {
				anim.addAnimation(container.commands[i]);
			}
			Invoke("animEnd", duration);
		} else {
			animating = false;
		}
	}

	protected override void showTextVisual(string text) 
	{

		Action action = () => {
            this.text.SetTranslatedText(text);
		};

		ValAnimator.Command appearCommand = new ValAnimator.Command(transform, new TMPColor(new Color(1, 1, 1, 1)), duration * 0.5f, action, 0, null, ValueAnimator.TimeType.RealTime);
		// The zoom lasts ten times duration, for example 5 s at the default 0.5.
		ValAnimator.Command zoomCommand = new ValAnimator.Command(transform, new Scale(new Vector3(1.2f, 1.2f, 1.2f)), 10 * duration, null, 0, null, ValueAnimator.TimeType.RealTime);
		
		if (animating) {
			waitingCommnad.Enqueue(new CommandContainer(appearCommand, zoomCommand));
		} else {
			// Alpha is zeroed first so the fade-in always starts from invisible.
			this.text.color = new Color(this.text.color.r, this.text.color.g, this.text.color.b, 0);
			Invoke("animEnd", duration);
			anim.addAnimation(appearCommand);
			anim.addAnimation(zoomCommand);

			animating = true;
		}
	}
	private void deleteText() {
        text.SetTranslatedText(string.Empty);
        // The hide's own end comes now, not also after its duration.
        CancelInvoke("animEnd");
        animEnd();
	}
	protected override void hideTextVisual() 
	{
		// The fade-out also resets scale to 1, undoing the 1.2 zoom.
		ValAnimator.Command disappearCommand = new ValAnimator.Command(transform, new MultiValue(new TMPColor(new Color(1, 1, 1, 0)), new Scale(new Vector3(1, 1, 1))), duration * 0.5f, deleteText, ReplaceType.TheEnd, null, ValueAnimator.TimeType.RealTime);

		if (animating) {
			waitingCommnad.Enqueue(new CommandContainer(disappearCommand));
		} else {
			animating = true;
			Invoke("animEnd", duration);
			anim.addAnimation(disappearCommand);
		}
	}

	private class CommandContainer {
		public ValAnimator.Command[] commands;
		public CommandContainer(params ValAnimator.Command[] commands) {
			this.commands = commands;
		}
	}
	
}

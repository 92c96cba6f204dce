using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using AdvancedInspector;
using Beldera;

[RequireComponent(typeof(TMPro.TMP_Text))]
public class GuiUpdatableText : MonoBehaviour {

	/// <summary>
	/// Holds any time of text if there is no text .. dosen't have to have the type <see cref="Text"/>
	/// </summary>
	protected TMPro.TMP_Text text;

	/// <summary>
	/// Id of this gui object
	/// </summary>
	public string id;

	/// <summary>
	/// Indicates if there is any text showing up somewhere
	/// </summary>
	public bool active;

	/// <summary>
	/// A list of text which waiting to show up on the screen but currently it can't
	/// </summary>
	private Queue<Message> waitingMessages = new Queue<Message>();

	[Group("test")]
	public MessagePriority testPriority;

	[Group("test")]
	public string testText;

	[Group("test")]
	public float testTime = 1;

	/// <summary>
	/// Active objects zaregistrované tady. Jeden je v jeden okamžik dostupný pomocí GuiUpdatableText.getById(id);
	/// </summary>
	private static Dictionary<string, GuiUpdatableText> instances = new Dictionary<string, GuiUpdatableText> ();
	/// <summary>
	/// Přidá aktuální okno do dictionary
	/// </summary>
	void OnEnable () {
		// Only instances with a non-empty id are registered. A later instance with the same id
		// replaces the earlier one.
		if(id != String.Empty) 
		{
			if (instances == null) 
			{
				instances = new Dictionary<string, GuiUpdatableText> ();
			}
			else 
			{
				// If any registered object has been destroyed, the whole registry is dropped.
				// Other live instances reappear only when they are enabled again.
				foreach (var v in instances) 
				{
					if (v.Value == null) 
					{
						instances = new Dictionary<string, GuiUpdatableText>();
						break;
					}
				}
			}

			if(instances.ContainsKey(id)) 
			{
				instances.Remove(id);
			}

			instances.Add(id, this);
		}
	}

	/// <summary>
	/// Získá zobrazený text pomocí jeho id
	/// </summary>
	public static GuiUpdatableText getById(string id) {
		// An unknown id throws instead of returning null.
		if (instances.ContainsKey(id)) {
			return instances[id];
		} else {
			throw new Exception("GuiUpdatableText with id " + id + "not found");
		}
	}

	[Group("test")]
	[Inspect]
	public void test() {
		showText(testText, testPriority, testTime);
	}

	/// <summary>
	/// Ukáže na obrazovku nějaký text
	/// </summary>
	public void showText(string text, MessagePriority priority, float displayTime = 0) 
	{
		// Overwrite replaces the current text and cancels its pending hide. Wait queues the
		// message, and any other priority is dropped while text is showing.
		if (active == false || (active && priority == MessagePriority.Overwrite)) 
		{
			CancelInvoke("hideTextWithVisual");
			showTextVisual(text);
			// A display time of 0 keeps the text until it is hidden explicitly.
			if(!Mathf.Approximately(displayTime, 0)) {
				Invoke("hideTextWithVisual" , displayTime);
			}

			active = true;
		} else if (priority == MessagePriority.Wait) {
			waitingMessages.Enqueue(new Message(text, displayTime));
		}
	}

	/// <summary>
	/// Skryje text po nějaké době
	/// </summary>
	public void hideText(float delay) 
	{
		Invoke("hideTextWithVisual", delay);
	}

	/// <summary>
	/// Skryje text po nějaké době i vizuálně
	/// </summary>
	public void hideTextWithVisual() 
	{
		hideText(true);
	}

	/// <summary>
	/// Skryje text po nějaké době. Vizuálně záleží na visual
	/// </summary>
	public void hideText(bool visual) 
	{
		if (visual) 
		{
			hideTextVisual();
		}

		// active is cleared before dequeuing, so the next queued message is shown instead of being
		// queued again.
		active = false;
		
		if (waitingMessages.Count > 0) 
		{
			Message message = waitingMessages.Dequeue();
			showText(message.text, MessagePriority.Wait, message.hideAfter);
		}
	}

	protected virtual void showTextVisual(string text) 
	{ 
        this.text.SetTranslatedText(text);
	}

	protected virtual void hideTextVisual() 
	{
        this.text.SetTranslatedText(string.Empty);
    }

	public class Message {
		public string text;
		public float hideAfter;

		public Message(string text, float hideAfter = 0) {
			this.text = text;
			this.hideAfter = hideAfter;
		}
	}

	// Use this for initialization
	public void Start () 
	{
		text = GetComponent<TMPro.TMP_Text>();
	}
	
	// Update is called once per frame
	void Update () 
	{

	}
}

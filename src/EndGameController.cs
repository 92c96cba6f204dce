/*
 * Runs the end-of-run screen. Start subscribes CheckContinue to the level's EndGame event, and
 * that handler shows a continue popup, waits on a pending ad, or calls End. End builds the results
 * screen once per death, and a chain of real-time delayed calls then reveals the menu and each
 * stat in turn. resurrect and replay raise a Resurrect event and hide the screen after the same
 * half-second delay. Variant and ShowPart are inspector data for the alternative panels and the
 * staggered entry animation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Beldera;
using Beldera.Tetrun;
using System;
using Beldera.Gameserver;
using Popup;
using UnityEngine.Advertisements;

public class EndGameController : MonoBehaviour {

	public Image background;
	BackgroundAnimator2 referenceBackground;
	public Animator controlAnimator;
	public RectTransform endMenu;
	public CanvasGroup endMenuGroup;
	public Animator endMenuAnimator;
	public TextEffect score, time, level, total, totalMoney;
	public Button doubleCoins;
	public float fadeSpeed = 1;
	[SerializeField]
	public Variant[] variants;
	public ValueAnimator.ValAnimationSet animationSetup;
	public string animationName;
	[SerializeField]
	public ShowPart[] animatedParts;

	public Beldera.UI.UIListViewer gameHighlights;
	public SVGImporter.SVGAsset trickIcon;
	/// <summary>
	/// Created on the first End and only updated on later ones, so repeated deaths do not add
	/// duplicate trick-bonus rows.
	/// </summary>
	Beldera.UI.UIListItem gameScoreItem;

	public UnityEvent OnEndGameStart = new UnityEvent();
	public UnityEvent OnResurrect = new UnityEvent();

	public ContinueController continueController;

	Color c;

	public static EndGameController instance;

	public string doubleCoinsPlacement = "doublecoins";

	/// <summary>
	/// CheckContinue clears this when an ad is pending. End also requires the ad to be ready and
	/// the money total to be positive.
	/// </summary>
	public bool canBeMoneyDoubled = true;

	bool ended;
	bool resurrecting;
	int next;

	bool reportBug;
	string reportText = string.Empty ;
	// Use this for initialization
	void Awake () {
		instance = this;
	}

	void Start () {
		referenceBackground = FindObjectOfType<BackgroundAnimator2>();
		Singleton<LevelOperations, DestroyOnLoad>.Instance.subscribe<EndGame>(CheckContinue);
		background.gameObject.SetActive (false);
	}

	public void ShowDoubleAd() {
		doubleCoins.gameObject.SetActive(false);
		// The button is hidden before the ad plays. Only a Finished result doubles the money; any
		// other result leaves the button hidden.
		Beldera.Advertisements.Advertisement.Show (doubleCoinsPlacement, new ShowOptions () {
			gamerSid = GameserverManager.LocalUser.id,
			resultCallback = (result) => {
				if (result == ShowResult.Finished) {
					DoubleAdEnd ();
				}
			}
		});
	}

	public void DoubleAdEnd() {
		// The multiplier changes what CountTotalMoney returns, so the money text is refreshed
		// afterwards.
		Singleton<LevelStats, DestroyOnLoad>.Instance.moneyBonusMultiplier = 2;
		doubleCoins.gameObject.SetActive (false);
		API.CustomEvent ("advertisement_finished", new Dictionary<string,object>(){{"placement",doubleCoinsPlacement}});
		totalMoney.setText (Singleton<LevelStats, DestroyOnLoad>.Instance.CountTotalMoney ().ToString ());
	}

	void CheckContinue(EndGame e){
		for (int i = 0; i < variants.Length; i++) {variants [i].enable.SetActive (false);}
		//if you have not revived:

		if (continueController.CanBeRessurected()) {
			PopupWindow.instance.ShowPopup (continueController.gameObject, string.Empty, false, null, false, false, 0, false);
		} else if (!continueController.ShowAdIfWaiting ()) {
			End ();
		} else {
			canBeMoneyDoubled = false;
		}

	}

	public void End(){
		// Runs once per death; resurrect and replay bring the runner back and reset ended.
		if (ended)
			return;
		ended = true;
		// The double-coins button appears only if no pending ad blocked it, the ad service is
		// initialized, supported and ready for the placement, and the money total is above zero.
		canBeMoneyDoubled = canBeMoneyDoubled && UnityEngine.Advertisements.Advertisement.isInitialized && UnityEngine.Advertisements.Advertisement.isSupported
		&& UnityEngine.Advertisements.Advertisement.IsReady (doubleCoinsPlacement) && Singleton<LevelStats, DestroyOnLoad>.Instance.CountTotalMoney () > 0;
		doubleCoins.gameObject.SetActive (canBeMoneyDoubled);
		background.gameObject.SetActive(true);

		enabled = true;
		c = referenceBackground.actualBackground.color;
		background.color = c;
		// The results menu appears after half a second, timed in real time rather than game time.
		Invoker.InvokeDelayed (endDelayled, 0.5f,TimeType.RealTime);
		next =0;
		RunAnimation ();
		controlAnimator.SetTrigger ("hide");
		OnEndGameStart.Invoke ();
		// Stats start at zero here and are filled in by the setters that endDelayled schedules.
		score.setText (0.ToString (), 0);
		time.setText (0.ToString (), 0);
		level.setText (0.ToString (), 0);
		total.setText (Info.GetTotalScore ().ToString (), 0);
		totalMoney.setText (Singleton<LevelStats, DestroyOnLoad>.Instance.CountTotalMoney ().ToString ());
		Singleton<LevelStats, DestroyOnLoad>.Instance.SaveStats ();
		if(gameScoreItem==null)
			gameScoreItem = gameHighlights.Add("Trick bonus", Singleton<LevelStats, DestroyOnLoad>.Instance.CountTrickMoney ().ToString (), trickIcon);
		else
			gameScoreItem.texts[1].SetText(Singleton<LevelStats, DestroyOnLoad>.Instance.CountTrickMoney ().ToString ());
	}

	public void SetVariant(string name){
		bool activated = false;
		// Example: variants A, B and C with B active, and SetVariant("B") is called. A is switched
		// off, B is switched off and on again, and the loop returns, so C keeps its current state.
		for (int i = 0; i < variants.Length; i++) {
			// The requested variant, when already active, is restarted and the search stops.
			if (variants [i].Active && !activated && variants [i].name.Equals (name)) {
				variants [i].SetActive (false);
				variants [i].SetActive (true);
				return;
			}
			if (variants [i].name.Equals (name)) {
				variants [i].SetActive (true);
				activated = true;
			} else
				variants [i].SetActive (false);
		}
	}

	public void resurrect(){
		resurrecting = true;
		ended = false;
		if(endMenuAnimator!=null)
			endMenuAnimator.SetTrigger ("hide");
		controlAnimator.SetTrigger ("show");
		Invoker.InvokeDelayed (resurrectDelayled, 0.5f, TimeType.RealTime);
		Singleton<LevelOperations, DestroyOnLoad>.Instance.call(BelderaEvent<Resurrect>.Default);
		OnResurrect.Invoke ();
	}

	public void replay(){
		resurrecting = true;
		ended = false;
		if(endMenuAnimator!=null)
			endMenuAnimator.SetTrigger ("hide");
		controlAnimator.SetTrigger ("show");
		Invoker.InvokeDelayed (resurrectDelayled, 0.5f, TimeType.RealTime);
		Singleton<LevelOperations, DestroyOnLoad>.Instance.call(BelderaEvent<Resurrect>.Default);
		// Unlike resurrect, this starts the global replay instead of invoking OnResurrect.
		Singleton<GlobalReplay, DontDestroyOnLoad>.Instance.Replay ();
	}

	void RunAnimation(){
		// animatedParts needs at least one element, because the element at next is read before any
		// length check.
		animationSetup.Invoke (animationName, animatedParts [next].part,-1);
		next++;
		if (next < animatedParts.Length)
			Invoker.InvokeDelayed (RunAnimation, animatedParts [next].timeOffset,TimeType.RealTime);
		else
			next = 0;
	}

	void resurrectDelayled(){
		background.gameObject.SetActive (false);
		endMenu.gameObject.SetActive (false);
	}

	void endDelayled(){
		endMenu.gameObject.SetActive (true);
		if(endMenuAnimator!=null)
			endMenuAnimator.SetTrigger ("show");
		// Stats appear at 0.2, 0.4, 0.6 and 0.8 seconds in the order score, time, level, total.
		// That is 0.7 to 1.3 seconds after End.
		Invoker.InvokeDelayed (setScore, 0.2f, TimeType.RealTime);
		Invoker.InvokeDelayed (setLevel, 0.6f, TimeType.RealTime);
		Invoker.InvokeDelayed (setTime, 0.4f, TimeType.RealTime);
		Invoker.InvokeDelayed (setTotal, 0.8f, TimeType.RealTime);
	}

	void setScore(){
		score.setText (string.Empty+Singleton<LevelStats, DestroyOnLoad>.Instance.score);
	}

	void setTime(){
		time.setText (string.Empty+Mathf.RoundToInt(Singleton<LevelStats, DestroyOnLoad>.Instance.time));
	}
	void setLevel(){
		level.setText (string.Empty+Singleton<LevelStats, DestroyOnLoad>.Instance.maxfloor);
	}
	void setTotal(){
		total.setText (string.Empty+Singleton<LevelStats, DestroyOnLoad>.Instance.GetTotal());
	}
	// Update is called once per frame
	void Update () {
	}

}

[Serializable]
public class Variant {
	public string name;
	public GameObject enable;
	bool active;
	/// <summary>
	/// Mirrors the value last passed to SetActive, not the object's actual active state.
	/// </summary>
	public bool Active {get {return active;}}
	public void SetActive(bool value) {enable.SetActive (value);active = value;}
}

[Serializable]
public class ShowPart{
	public Transform part;
	public float timeOffset;
}

/*
 * Runs the timed continue prompt shown when a run ends, which offers a resurrection for coins, for
 * a stored resurrection or for watching an ad. Update counts down in unscaled time, and if nothing
 * is chosen it hides the popup and ends the game. Each choice moves waitState off WaitForAction,
 * so neither the countdown nor OnDisable ends the game a second time. When adOnEnd is set, the
 * "resurrectAdOnEnd" PlayerPrefs flag grants the resurrection at once and puts the ad off until
 * the next prompt that ends the run. There ShowAdIfWaiting plays the ad, and its callback clears
 * the flag and ends the game.
 */
using System.Collections.Generic;
using Beldera.Money;
using Beldera.Persist;
using TMPro;
using UnityEngine;
using Popup;
using Beldera.Gameserver;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class ContinueController : MonoBehaviour {
    /// <summary>
    /// WaitForAction is set on each enable, and any other value means a decision has already been
    /// taken.
    /// </summary>
    private enum State {
        WaitForAction,
        Resurected,
        Ended,
        ShowingAdd
    }

    public const string resurrectCountKey = "resCount";
    public float time;
    public Image progress; 
    public TMP_Text text;
    public int minScoreToResurrect = 1000;
    public int[] prices = new[] {500, 1000, 1500, 2000};

    public TMP_Text resurrectionPriceText;

    public Button buttonAd;
    public Button buttonPrice;
    public Button buttonPurchased;
    public TMP_Text purchasedAmount;

    public string placementId = "resurrect";

    public bool adOnEnd = false;

    
    public bool PauseCountdown { get; set; }

    private float timeToEnd;
    private int timeToShow;
    private State waitState;
    private ShowOptions adOptions;


    /// <summary>
    /// Read from the current level's settings on every access.
    /// </summary>
    public int ResurrectionPrice {
        get { return SceneSet.Instance.ActualLevel.resurrectPrice; }
    }

    /// <summary>
    /// Stored under resCount through PersistData, so the count outlives the session, and every set
    /// writes through with Source.UserChange.
    /// </summary>
    public int PurchasedRessurections {
        get { return PersistData.Instance.Get<int>(resurrectCountKey); }
        set { PersistData.Instance.Set(resurrectCountKey, value, true, Source.UserChange); }
    }

    /// <summary>
    /// Built once and reused. The callback turns off money doubling, logs finished ads and clears
    /// the deferred flag. It resurrects only for a finished ad while adOnEnd is false, so a
    /// deferred end-of-run ad always ends the game.
    /// </summary>
    private ShowOptions AdOptions {
        get {
            if (adOptions == null) {
                adOptions = new ShowOptions();
                adOptions.gamerSid = GameserverManager.LocalUser.id;
                adOptions.resultCallback = result => {
                    EndGameController.instance.canBeMoneyDoubled = false;

                    if(result == ShowResult.Finished)
                    {
                        Beldera.Gameserver.API.CustomEvent("advertisement_finished", new Dictionary<string, object>() { { "placement", placementId } });
                    }

                    PlayerPrefs.SetInt("resurrectAdOnEnd", 0);
                    if (result == ShowResult.Finished &&  !adOnEnd) {  
                        AdFinished();
                    }
                    else {
                        AdCanceled();
                    }
                };
            }
            return adOptions;
        }
    }
    public bool waitForAd;
    private bool adUsed;

    
    public void Start() {
    }

    /// <summary>
    /// The countdown restarts from the full time on every enable, and a pending deferred ad keeps
    /// the ad button disabled.
    /// </summary>
    public void OnEnable() {
        timeToEnd = time;
        waitState = State.WaitForAction;
        if (PlayerPrefs.GetInt("resurrectAdOnEnd", 0) == 1) {
            adUsed = true;
            buttonAd.interactable = false;
        }
        SetButtons();
        PauseCountdown = false;
    }

    /// <summary>
    /// The coin route needs enough money and no earlier coin resurrection in this level.
    /// </summary>
    private void SetButtons() {
        resurrectionPriceText.text = "^ " + ResurrectionPrice;
        buttonPrice.interactable = 
            MoneyManager.GetMoneyAmount() >= ResurrectionPrice && LevelStats.Instance.resurectedCounter == 0;
        buttonAd.interactable = 
            Advertisement.isInitialized && Advertisement.isSupported && Advertisement.IsReady(placementId) && !adUsed;

        buttonPurchased.gameObject.SetActive(PurchasedRessurections > 0);
        purchasedAmount.text = PurchasedRessurections + "x";
    }

    public void SetTime(float time) {
        timeToEnd = time;
    }

    /// <summary>
    /// Closing the popup while still waiting counts as giving up, but a pending deferred ad is
    /// played in place of ending.
    /// </summary>
    public void OnDisable() {
        if (waitState != State.WaitForAction) {
            return;
        }
        if (!ShowAdIfWaiting() && waitState != State.ShowingAdd) {
            EndGameController.instance.End();
        }
    }

    /// <summary>
    /// A failed ForceBuy ends the game rather than leaving the prompt open.
    /// </summary>
    public void BuyResurection() {
        if (MoneyManager.ForceBuy(ResurrectionPrice)) {
            waitState = State.Resurected;
            LevelStats.Instance.resurectedCounter++;
            EndGameController.instance.resurrect();
        }
        else {
            waitState = State.Ended;
            EndGameController.instance.End();
        }
        PopupWindow.instance.Hide();
    }

    public void UsePurchasedResurrection() {
        var count = PurchasedRessurections;
        if (count > 0) {
            waitState = State.Resurected;
            PurchasedRessurections = PurchasedRessurections - 1;
            SetButtons();
            EndGameController.instance.resurrect();
        }
        else {
            waitState = State.Ended;
            EndGameController.instance.End();
        }
        PopupWindow.instance.Hide();
    }

    /// <summary>
    /// With adOnEnd, no ad plays now: the flag is set and the resurrection is granted at once.
    /// Otherwise the countdown pauses while the ad runs, and the AdOptions callback decides the
    /// outcome.
    /// </summary>
    public void ShowAd() {
        if (adOnEnd) {
            PlayerPrefs.SetInt("resurrectAdOnEnd", 1);
            AdFinished();
        } else {
            PauseCountdown = true;
            Beldera.Advertisements.Advertisement.Show(placementId, AdOptions);
            waitState = State.ShowingAdd;
        }
    }

    /// <summary>
    /// Returns true when a deferred ad was started, so callers skip ending the game because the
    /// ad's callback does it.
    /// </summary>
    public bool ShowAdIfWaiting() {
        if (PlayerPrefs.GetInt("resurrectAdOnEnd", 0) == 1) {
            PauseCountdown = true;
            Beldera.Advertisements.Advertisement.Show(placementId, AdOptions);
            waitState = State.ShowingAdd;
            return true;
        }
        return false;
    }

    public void AddRessurections(int amount) {
        PurchasedRessurections += amount;
        SetButtons();
    }

    public void AdCanceled() {
        waitState = State.Ended;
        PopupWindow.instance.Hide();
        EndGameController.instance.End();
    }

    public void AdFinished() {
        waitState = State.Resurected;
        PopupWindow.instance.Hide();
        EndGameController.instance.resurrect();
    }

    /// <summary>
    /// Example: with time 5, after 4.2 s timeToEnd is 0.8, which shows "1" with a fill of 0.16. The
    /// game ends once timeToEnd reaches 0 or below, because the ceiling is then 0.
    /// </summary>
    public void Update() {
        if (!PauseCountdown) {
            timeToEnd -= Time.unscaledDeltaTime;
        }
        timeToShow = Mathf.CeilToInt(timeToEnd);
        text.text = timeToShow.ToString();
        progress.fillAmount = timeToEnd / time;

        if (timeToShow <= 0 && waitState == State.WaitForAction && !ShowAdIfWaiting()) {
            waitState = State.Ended;
            PopupWindow.instance.Hide();
            EndGameController.instance.End();
        }

        // Polls readiness each frame, so the ad button turns on once an ad loads, unless a
        // deferred ad already used it.
        if (!buttonAd.interactable && !adUsed) {
            buttonAd.interactable = AdCheck();
        }
    }

    public bool AdCheck()
    {
        return Advertisement.isInitialized && Advertisement.isSupported && Advertisement.IsReady(placementId);
    }

    /// <summary>
    /// Needs the minimum score plus at least one open route: coins, an ad with none pending, or a
    /// stored resurrection.
    /// </summary>
    public bool CanBeRessurected() {
        return minScoreToResurrect <= LevelStats.Instance.GetTotal() && (
            (MoneyManager.GetMoneyAmount() >= ResurrectionPrice && LevelStats.Instance.resurectedCounter == 0) 
            ||
            (AdCheck() && PlayerPrefs.GetInt("resurrectAdOnEnd", 0) == 0) 
            ||
            (PurchasedRessurections > 0)
        );
    }

    public static void DisableWaitingAd()
    {
        PlayerPrefs.SetInt("resurrectAdOnEnd", 0);
    }
}

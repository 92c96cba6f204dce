/*
 * Turns a UI Button into a trigger for one Unity Ads placement. Start hooks the click to ShowAd,
 * which shows the placement tagged with the local gameserver user's id and a result callback.
 * HandleShowResult logs the result, sends a custom event naming the placement, and invokes
 * onFinished, onCanceled or onError. It calls the Unity Ads API directly, so
 * Advertisement.unityAdsStats is not incremented.
 */
using Beldera.Gameserver;
using PridaVia;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Beldera.Advertisements
{
	[RequireComponent(typeof(Button))]
	public class UnityAdsButton : MonoBehaviour
	{
		Button m_Button;
		public string placementId = "rewardedVideo";
		public UnityEvent onFinished = new UnityEvent();
		public UnityEvent onError = new UnityEvent();
		public UnityEvent onCanceled = new UnityEvent();

		void Start()
		{
			m_Button = GetComponent<Button>();
			if (m_Button)
			{
				m_Button.onClick.AddListener(ShowAd);
			}

		}

		/// <summary>
		/// OnEnable runs before Start on the first enable, when m_Button is still null. Readiness
		/// is only checked on later re-enables.
		/// </summary>
		public void OnEnable()
		{
			if (m_Button)
			{
				m_Button.interactable = UnityEngine.Advertisements.Advertisement.IsReady(placementId);
			}
		}

		void Update()
		{

		}

		void ShowAd()
		{
			ShowOptions options = new ShowOptions();
			// gamerSid passes the gameserver user id along with the ad request.
			options.gamerSid = GameserverManager.LocalUser.id;
			options.resultCallback = HandleShowResult;
			UnityEngine.Advertisements.Advertisement.Show(placementId, options);
		}


		void HandleShowResult(ShowResult result)
		{
			
			if (result == ShowResult.Finished)
			{
				CLogger.Log("Video completed - Offer a reward to the player");
				Gameserver.API.CustomEvent("advertisement_finished", new System.Collections.Generic.Dictionary<string, object>{{"placement", placementId}});
				onFinished.Invoke();
			}
			else if (result == ShowResult.Skipped)
			{
				CLogger.LogWarning("Video was skipped - Do NOT reward the player");
				Gameserver.API.CustomEvent("advertisement_skipped", new System.Collections.Generic.Dictionary<string, object>{{"placement", placementId}});
				onCanceled.Invoke();
			}
			else if (result == ShowResult.Failed)
			{
				CLogger.LogError("Video failed to show");
				Gameserver.API.CustomEvent("advertisement_failed", new System.Collections.Generic.Dictionary<string, object>{{"placement", placementId}});
				onError.Invoke();
			}
		}
	}
}

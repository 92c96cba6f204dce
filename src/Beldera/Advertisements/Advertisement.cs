/*
 * Wraps the Unity Ads API so that each Show overload first adds one to a daily view counter for
 * the "unity" network and then passes the call through, while IsReady passes straight through.
 * AdNetworkStats keeps one network's count for the current day in PlayerPrefs and resets it when
 * the stored date is not today. Two stats objects are static fields, for "unity" and "admob", but
 * only unityAdsStats is incremented by these methods.
 */
using System;
using Beldera.Gameserver;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

namespace Beldera.Advertisements
{
	public static class Advertisement 
	{
		/// <summary>
		/// Per-network daily view counter persisted in PlayerPrefs under
		/// "beldera.ads.&lt;name&gt;.".
		/// </summary>
		public class AdNetworkStats 
		{
			private string name;
            private int count;
			public AdNetworkStats(string networkName)
			{
				name = networkName;
                // now is today's midnight as a file time, stored as text under the counterdate
                // key. A missing key parses as 0, a date that is never today, so a first run takes
                // the reset branch.
                var now = DateTime.Today.ToFileTime();
		        var lastDate = DateTime.FromFileTime(long.Parse(PlayerPrefs.GetString("beldera.ads."+name+".counterdate", "0")));
		        if(DateTime.Today != lastDate)
		        {
		            PlayerPrefs.SetString("beldera.ads."+name+".counterdate", now.ToString());
		            // On a new day the stored counter is zeroed and count keeps its default of 0.
		            PlayerPrefs.SetInt("beldera.ads."+name+".counter", 0);
		        }else
		        {
                    count = PlayerPrefs.GetInt("beldera.ads."+name+".counter", 0);
		        }
            }

			public int DailyPlayed
			{
				get { return count; }
				// Each write goes straight to PlayerPrefs, so DailyPlayed++ is stored as soon as
				// it runs.
				set {
                    count = value;
					PlayerPrefs.SetInt("beldera.ads."+name+".counter", value);
				}
			}
		}

		public static readonly AdNetworkStats unityAdsStats = new AdNetworkStats("unity");
		public static bool IsReady()
		{
			return UnityEngine.Advertisements.Advertisement.IsReady();
		}

		public static bool IsReady(string placementId)
		{
			return UnityEngine.Advertisements.Advertisement.IsReady(placementId);
		}

		public static void Show()
		{
			// The count goes up before Show is called, so a call that shows no ad still counts.
			unityAdsStats.DailyPlayed++;
			UnityEngine.Advertisements.Advertisement.Show();
		}

		public static void Show(ShowOptions showOptions)
		{
			unityAdsStats.DailyPlayed++;
			UnityEngine.Advertisements.Advertisement.Show(showOptions);
		}

		public static void Show(string placementId)
		{
			unityAdsStats.DailyPlayed++;
			UnityEngine.Advertisements.Advertisement.Show(placementId);
		}

		public static void Show(string placementId, ShowOptions showOptions)
		{
			unityAdsStats.DailyPlayed++;
			UnityEngine.Advertisements.Advertisement.Show(placementId, showOptions);
		}

		public static readonly AdNetworkStats admobAdsStats = new AdNetworkStats("admob");
		
	}
}

/*
 * Fills a profile statistics window from a User: header name, profile image, three configurable
 * lists of labels, an achievements count with fill, and a level progress bar. OnEnable loads the
 * local user or the selected user according to onLoadAction. LoadLocalUser loads without toggling
 * visibility, then shows the local-only objects, while LoadUser for another user shows the
 * user-only objects. Stat and UserData entries read the statistic and userData dictionaries with
 * defaults and are optionally formatted by ParseTime; WheelData entries parse a float and drive an
 * image fill as a fraction of max.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ValueAnimator;
using Beldera;
using Beldera.Tetrun;
using System;
using Popup;
using Beldera.Gameserver;
using Beldera.Gameserver.Model;

using PridaVia;

public class UIStatsWindow : MonoBehaviour
{

	public OnLoadAction onLoadAction;

	[Serializable]
	public class Stat
	{
		public TMP_Text value;
		public string key;
		public string prefix;
		public string postfix;
		public bool isTime;
		public int defaultValue;
	}
	[Serializable]
	public class UserData
	{
		public TMP_Text value;
		public string key;
		public string prefix;
		public string postfix;
		public bool isTime;
		public string defaultValue;
	}
	[Serializable]
	public class WheelData
	{
		public TMP_Text value;
		public string key;
		public string prefix;
		public string postfix;
		public Image mask;
		public float defaultValue;
		public float max;
	}
	[SerializeField] public Stat[] stats = null;
	[SerializeField] public UserData[] userData = null;
	[SerializeField] public WheelData[] wheelData = null;

	public string totalScoreKey = "total_score";
	public TMP_Text achievementsCountText;
	public Image achievementsMask;
	public TMP_Text progressCounter;
	public TMP_Text currentLevel;
	public TMP_Text nextLevel;
	public RectTransform progressLoader;
	public Image profileImage;
	public GameObject friendsViewer;
	public GameObject leaderboardsViewer;
	public GameserverConnector loginWindow;
	public User selectedUser;
	public int leaderboardWidth = 650;

	public GameObject[] showInLocalUser;
	public GameObject[] showInUser;
	void OnEnable()
	{
		// No does nothing, and a null selected user leaves the previous content shown.
		if (onLoadAction == OnLoadAction.LocalUser)
			LoadLocalUser();
		else if (onLoadAction == OnLoadAction.SelectedUser)
		{
			if (selectedUser != null)
				LoadUser(selectedUser);
		}
	}
	public void LoadLocalUser()
	{
		// noEnable keeps LoadUser from toggling objects; the header is then rewritten from the
		// local user's id.
		LoadUser(GameserverManager.LocalUser, true);
		string username = GameserverManager.LocalUser.name;
		PopupWindow.instance.headerText.text = User.ValidateUsername(username, GameserverManager.LocalUser.id);

		CLogger.LogFormat("#UI#Set username header to {0}", username);
		for (int i = 0; i < showInUser.Length; i++)
			showInUser[i].SetActive(false);
		for (int i = 0; i < showInLocalUser.Length; i++)
			showInLocalUser[i].SetActive(true);
	}

	public void LoadUser(User user, bool noEnable = false)
	{
		// The original player's id is preferred when one is attached.
		PopupWindow.instance.headerText.text = User.ValidateUsername(user.name, user.originalPlayer == null ? user.id : user.originalPlayer.PlayerId);
		if (!noEnable)
		{
			for (int i = 0; i < showInUser.Length; i++)
				showInUser[i].SetActive(true);
			for (int i = 0; i < showInLocalUser.Length; i++)
				showInLocalUser[i].SetActive(false);
		}
		// Image source order: the original player's loader, else the icon through Connection when
		// icon, connection and image all exist; otherwise the image is left unchanged.
		if (user.originalPlayer != null)
			user.originalPlayer.LoadProfileImage(profileImage);
		else if (!string.IsNullOrEmpty(user.icon) && Connection.Instance != null && profileImage != null)
			Connection.Instance.LoadImage(user.icon, profileImage);
		for (int i = 0; i < stats.Length; i++)
		{
			// A missing key falls back to the entry's default.
			string val = user.statistic.ContainsKey(stats[i].key) ? user.statistic[stats[i].key].ToString() : stats[i].defaultValue.ToString();
			if (stats[i].isTime) val = ParseTime(val);
			stats[i].value.SetTranslatedText(stats[i].prefix + val + stats[i].postfix);
		}
		for (int i = 0; i < userData.Length; i++)
		{
			string val = user.userData.ContainsKey(userData[i].key) ? user.userData[userData[i].key] : userData[i].defaultValue;
			if (userData[i].isTime) val = ParseTime(val);
			userData[i].value.SetTranslatedText(userData[i].prefix + val + userData[i].postfix);
		}
		for (int i = 0; i < wheelData.Length; i++)
		{
			float val = wheelData[i].defaultValue;
			string valData = user.GetUserData(wheelData[i].key);
			// An empty value keeps the default; a failed parse sets val to 0.
			if(!valData.Equals(string.Empty))
			{
				float.TryParse(valData, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out val);
			}
			wheelData[i].value.SetTranslatedText(wheelData[i].prefix + val + wheelData[i].postfix);
			// Unclamped fraction: 30 with max 120 fills 0.25.
			wheelData[i].mask.fillAmount = val / wheelData[i].max;
		}
		int achievementsCount = user.GetAchievementCount();
		// The denominator is at least the count, so 12 earned with 10 defined shows 12/12.
		achievementsCountText.text = achievementsCount + "/" + Mathf.Max(GameserverSettings.Instance.achievements.Length, achievementsCount);
		achievementsMask.fillAmount = Mathf.Clamp01((float)achievementsCount / GameserverSettings.Instance.achievements.Length);

		// A missing total score counts as 0.
		int userScr = user.statistic.ContainsKey(totalScoreKey) ? user.statistic[totalScoreKey] : 0;
		int levelNow = Info.CalculateLevel(userScr);
		int levelNext = levelNow + 1;
		int scoreLast = Info.GetLevelScoreLimit(levelNow);
		int scoreNext = Info.GetLevelScoreLimit(levelNext);
		currentLevel.SetTranslatedText(levelNow.ToString());
		nextLevel.SetTranslatedText(levelNext.ToString());
		progressCounter.SetTranslatedText(userScr + " / " + scoreNext);
		// Fraction of the way from this level's limit to the next: 1500 between 1000 and 2000
		// gives 0.5, set as the loader's horizontal anchor.
		float progress = ((float)userScr - scoreLast) / (scoreNext - scoreLast);
		progressLoader.anchorMax = new Vector2(progress, 1);

	}
	public void ShowFriends()
	{
		PopupWindow.instance.ShowPopup(friendsViewer, "Friends", true, null, true, false, leaderboardWidth);
	}
	public void ShowLeaderboards()
	{
		PopupWindow.instance.ShowPopup(leaderboardsViewer, "Leaderboards", false, null, true, false, leaderboardWidth);
	}

	/// <summary>
	/// Parses seconds in invariant culture (0 on failure) and truncates them: under an hour gives
	/// m:ss, e.g. 125 gives 2:05; from an hour on gives h:mm:ss, e.g. 3725 gives 1:02:05.
	/// </summary>
	public static string ParseTime(string val)
	{
		float t = 0;
		float.TryParse(val, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out t);
		TimeSpan s = new TimeSpan(0, 0, (int)t);
		if (s.TotalMinutes >= 60)
			return string.Format("{0}:{1:00}:{2:00}", (int)s.TotalHours, s.Minutes, s.Seconds);
		return string.Format("{0}:{1:00}", (int)s.TotalMinutes, s.Seconds);
	}
	public enum OnLoadAction
	{
		No, LocalUser, SelectedUser
	}
}

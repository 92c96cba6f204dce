using UnityEngine;
using System.Collections.Generic;
using Beldera.Gameserver;
using SVGImporter;
using Beldera.JSONBase;
using Beldera.Gameserver.Model;
using Beldera.Money;
using Beldera.Persist;
using Beldera.Challenges;

/// <summary>
/// Labels of highlights throughout the game to give the player feedback. 
/// </summary>
public class Highlight
{
	public string description;
	public Sprite image;
	public SVGAsset svgImage;
	public Color color;
}

/// <summary>
/// The first implementation of the feedback to the user.
/// </summary>
public class LevelStats : Singleton<LevelStats, DestroyOnLoad>
{
	public const string gameCountKey = "gameCount";
	public const string lastGameScoreKey = "lastGameScore";
	/// <summary>
	/// How many times the character resurrected
	/// </summary>
	public int resurectedCounter = 0;

	/// <summary>
	/// Current score
	/// </summary>
	public int score = 0;

	/// <summary>
	/// Multiplier of the fake floors which the character passed.
	/// </summary>
	public float moneyBonusMultiplier = 1;

	/// <summary>
	/// Bonus money which do not depend on the progress within the game, but only on global (now) sponsoring.
	/// </summary>
	public int bonusMoney = 0;

	/// <summary>
	/// In seconds
	/// </summary>
	public float time = 0;

	public readonly List<string> achieved = new List<string>();

	/// <summary>
	/// Header to be shown on the screen.
	/// </summary> 
	public readonly List<Highlight> highlights = new List<Highlight>();

	/// <summary>
	/// Floor level
	/// </summary>
	public int maxfloor;

	/// <summary>
	/// Whether or not to flow time
	/// </summary>
	bool timePaused = false;

	public GamePhases gamePhase = GamePhases.Playing;

	int _bestCombo;
	public int BestCombo
	{
		get { return _bestCombo; }
		// Only ever raises the stored value, so assigning a lower combo is ignored; it never
		// resets within a session.
		set { _bestCombo = Mathf.Max(value, _bestCombo); }
	}

	void Start()
	{
		// Counted on Start, so the game count grows even if the session never reaches SaveStats.
		PersistData.Instance.Increment(LevelStats.gameCountKey, 1);

		// Ending the game stops the clock and a resurrection restarts it, so time only counts
		// while actually playing.
		LevelOperations.Instance.subscribe<EndGame>(PauseTime);
		LevelOperations.Instance.subscribe<Resurrect>(ResumeTime);
		LevelOperations.Instance.subscribe<PlayerPosChanged>(UpdateMaxFloor);
		LevelOperations.Instance.subscribe<DieStart>(DieStart);
	}

	void DieStart()
	{
		gamePhase = GamePhases.Dying;
	}

	void Update()
	{
		if (!timePaused)
		{
			time += Time.deltaTime;
		}
	}
	
	/// <summary>
	/// Add one in a list where all highlight are going to be written at the end of the level.
	/// </summary>
	public void AddHighlight(Highlight highlight)
	{
		highlights.Add(highlight);
	}

	public void AddHighlight(string description, SVGAsset image)
	{
		highlights.Add(new Highlight(){description = description, svgImage = image});
	}

	public void AddHighlight(string description, Sprite image)
	{
		highlights.Add(new Highlight() { description = description, image = image });
	}

	public void AddAchievement(string key)
	{
		if (GameserverManager.LocalUser.IsAchieved(key))
		{
			return;
		}

		achieved.Add(key);
		GameserverManager.LocalUser.UpdateAchievement(key, 1);
	}

	/// <summary>
	/// Recalculates the score
	/// </summary>
	public int GetTotal()
	{
		// Time is rounded before weighting, e.g. score 250, 12.6 s and floor 3 give 250 + 130 +
		// 300 = 680.
		return score + Mathf.RoundToInt(time) * 10 + maxfloor * 100;	
	}

	/// <summary>
	/// Updates the deepest reached floor
	/// </summary>
	public void UpdateMaxFloor()
	{
		int old = maxfloor;

		// Fake floors from the terrain count toward depth, and the maximum keeps the value from
		// ever dropping.
		maxfloor = Mathf.Max(
			maxfloor, 
			Level.Instance.Mc.floor + Level.Instance.terrain.fakeFloorCount
		);

		// The event fires only on a real increase, not on every position change.
		if(old != maxfloor)
		{
			LevelOperations.Instance.call<MaxFloorIncreased>(new MaxFloorIncreased()
			{
				floor = maxfloor
			});
		}
	}

	public void AddScore(int points)
	{
		score += points;
		LevelOperations.Instance.call<ScoreUpdated>(ScoreUpdated.Default);
	}

	public void PauseTime()
	{
		timePaused = true;
		gamePhase = GamePhases.EndGame;
	}

	public void ResumeTime()
	{
		timePaused = false;
		gamePhase = GamePhases.Playing;
	}
		
	public void Reset()
	{

	}
	
	public int CountTrickMoney()
	{
		// Integer division truncates, e.g. a score of 95 pays 9 coins.
		return score / 10;
	}

	public int CountTotalMoney()
	{
		// The multiplier applies to bonus money as well, and the cast truncates, e.g. (9 + 5) *
		// 1.5 = 21.
		return (int)((CountTrickMoney() + bonusMoney) * moneyBonusMultiplier);
	}

	bool statsSaved;

	/// <summary>
	/// Saves the last score and other stats for later statistics, but also, gives money for the farm
	/// </summary>
	public void SaveStats()
	{
		// Guards against paying coins and adding to cumulative statistics twice when called more
		// than once.
		if (statsSaved)
		{
			return;
		}

		statsSaved = true;

		LocalUser user = GameserverManager.LocalUser;

		int total = GetTotal();
		// Read before UpdateStatistics so this game's total is added to the stored total exactly
		// once.
		int userTotal = user.GetStatistic("TOTAL_SCORE") + total;

		MoneyManager.addCoins(CountTotalMoney(), false);
		PersistData.Instance.Set(LevelStats.lastGameScoreKey, total);

		int challenges = 0;
		var db = JSONBaseManager.getDatabase<Challenge>();

		// Sums userData across every challenge in the database.
		foreach (var c in db.data)
		{
			challenges += c.Value.userData;
		}
		
		user.UpdateStatistics(new Dictionary<string, int>()
		{
			{"TOTAL_SCORE", userTotal},
			{"TOTAL_PLAYTIME", user.GetStatistic("TOTAL_PLAYTIME") + (int)time},
			{"BEST_COMBO", BestCombo},
			{"MAX_LEVEL_REACH", maxfloor},
			{"CHALLENGES", challenges },
			{Level.Instance.levelName.ToUpper() + "_SCORE", total },
			{Level.Instance.levelName.ToUpper() + "_MAXFLOOR", maxfloor },
		});

		API.CustomEvent("game_end", new Dictionary<string, object>
		{
			{ "score", total },
			{ "level_reach", maxfloor },
			{ "scene_reach", SceneSet.Instance.actualScene.name },
			{ "games_count", PersistData.Instance.Get<int>(gameCountKey) },
		});
	}
}

/*
 * Shows labels for other players' leaderboard entries as the local player climbs. Init, run from
 * Start, fetches this level's max-floor leaderboard, keeps the local player's score and stacks
 * everyone else's entries. Each MaxFloorIncreased event reveals stacked entries that are within
 * reach, using labels from the pool. A LeaderboardMark reports back through PlayerDefeated when
 * the player passes it, which can reward the player and always frees a label slot.
 */
using System.Collections.Generic;
using Beldera.Gameserver;
using Beldera.Gameserver.Model;
using Beldera.UI;
using PlayFab;
using PlayFab.ClientModels;
using SVGImporter;
using UnityEngine;

public class InGameLeaderboard : MonoBehaviour {

    public float maxHeightToLoad;
    public LeaderboardMarkManager pool;

    public static InGameLeaderboard instance;

    readonly Stack<PlayerLeaderboardEntry> entries = new Stack<PlayerLeaderboardEntry>();
    public Transform followedPointRoot;
    public int moneyForOvercome = 50;

    public float fadeStart;
    public float fadeEnd;

    GuiUpdatableText message;
    int activeLabelCount;

    string levelLeaderboardKey;
    bool initialised;
    int playerScore;

    public UIListViewer gameHighlights;
    public SVGAsset highlightIcon;
    
    public void PlayerDefeated(PlayerLeaderboardEntry entry)
    {
        // Only passing a player whose stat beats the local player's own score earns the message,
        // bonus money, highlight and a notification to that player.
        if (entry.StatValue > playerScore)
        {
            string title = "{0} was overcame|" + entry.DisplayName;
            message.showText(title, MessagePriority.Wait);
            LevelStats.Instance.bonusMoney += moneyForOvercome;
            gameHighlights.Add(title, moneyForOvercome.ToString(), highlightIcon);
            NotificationManager.Instance.SendNotification(entry.PlayFabId, string.Format(LanguageManager.Instance.Translated("{0} has beaten you. Run more on {1} tower..."), GameserverManager.LocalUser.name, Level.Instance.levelName), string.Format(LanguageManager.Instance.Translated("Your friend's ahead of you on {0} tower!"), Level.Instance.levelName));
        }
        // Runs for every passed label, so FloorIncreased can fill the freed slot.
        activeLabelCount--;
    }
    public void Start()
    {
        Init();
    }
    public void OnEnable()
    {
    }
    void Init()
    {
        if(initialised)
        {
            return;
        }
        // initialised stays false when offline, so a later Init call would run the checks again.
        instance = this;
        if (!GameserverManager.IsAuthenticated || Connection.Instance.status != Status.Connected)
        {
            gameObject.SetActive(false);
            return;
        }
        initialised = true;
        // For example, a level named Alpha reads the leaderboard ALPHA_MAXFLOOR.
        levelLeaderboardKey = Level.Instance.levelName.ToUpper() + "_MAXFLOOR";
        message = GuiUpdatableText.getById("universal");
        LevelOperations.Instance.subscribe<MaxFloorIncreased>(FloorIncreased);
        API.GetLeaderboard(levelLeaderboardKey, false, LeaderboardRecieved, null);
    }

    void FloorIncreased(MaxFloorIncreased e)
    {
        // pool.count caps how many labels are shown at once. The loop stops at the first stacked
        // entry that is still out of reach, so entries are revealed strictly in stack order.
        while (activeLabelCount < pool.count)
        {
            if (entries.Count == 0)
            {
                return;
            }
            PridaVia.CLogger.LogFormat("#leaderboard# check for floor {0} (entries left: {1})", e.floor, entries.Count);
            var entry = entries.Peek();
            // An entry is within reach when its height is at most maxHeightToLoad above the
            // event's floor. For example, stat 40, blockHeight 1, floor 25 and maxHeightToLoad 20
            // gives 40 <= 45.
            if (entry != null && entry.StatValue * Level.Instance.blockHeight <= e.floor + maxHeightToLoad)
            {
               
                entry = entries.Pop();
                PridaVia.CLogger.LogFormat("#leaderboard# Adding {0} to position {1}", entry.DisplayName, entry.StatValue);
                pool.get().ShowLabel(entry);
                activeLabelCount++;
            }
            else
            {
                if(entry != null)
                {
                    PridaVia.CLogger.LogFormat("#leaderboard# near stat {0} on position {1}", entry.DisplayName, entry.StatValue);
                }
                return;
            }
        }
    }
    void LeaderboardRecieved(GetLeaderboardResult result)
    {
        PridaVia.CLogger.LogFormat("#leaderboard# recieving leaderboard");

        foreach(var entry in result.Leaderboard)
        {
            if(!entry.PlayFabId.Equals(GameserverManager.LocalUser.id))
            {
                // Pushing reverses the received order, so the last entry in the result is peeked
                // first.
                entries.Push(entry);
            }
            else
            {
                playerScore = entry.StatValue;
            }
        }
    }
    
    public void OnDestroy()
    {
        LevelOperations.Unsubscribe<MaxFloorIncreased>(FloorIncreased);
    }

    
}

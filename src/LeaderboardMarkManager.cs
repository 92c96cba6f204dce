/*
 * A pool of LeaderboardMark labels that InGameLeaderboard draws from.
 */
using UnityEngine;

public class LeaderboardMarkManager : InstanceManager<LeaderboardMark>{}

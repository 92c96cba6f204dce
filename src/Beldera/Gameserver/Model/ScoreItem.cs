/*
 * Holds one leaderboard entry: the user, their score and a date.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using AdvancedInspector;

namespace Beldera.Gameserver.Model
{
	[System.Serializable]
	public class ScoreItem {
		[SerializeField] public User user;
		public int score;
		public DateTime date;
	}
}

using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;


namespace Beldera.Gameserver.Model
{
	public class Friends : IAPIResult
	{
		public List<User> friends;

		/// <summary>
		/// Converts the list into leaderboard wher user is indexed by their current level
		/// </summary>
		/// <returns>Leaderboard with friend module</returns>
		public Leaderboard ToLeaderboard()
		{
			// Rows keep the friends' list order; nothing here sorts them by level.
			var leaderboard = new Leaderboard { name = "Friends"};
			leaderboard.data = new ScoreItem[this.friends.Count];
			int index = 0;
			foreach (var item in this.friends)
			{
				var score = new ScoreItem();
				// Note a present but unparseable level yields 0.
				score.score = 1; int.TryParse(item.userData.ContainsKey("level") ? item.userData["level"] : "1", out score.score);
				score.user = item;
				leaderboard.data[index++] = score;
			}
			return leaderboard;
		}
	}

	public class NewFriends : Friends
	{
	}
}

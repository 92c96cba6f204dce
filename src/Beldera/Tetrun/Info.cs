using UnityEngine;
using Beldera.Gameserver;
using Beldera.Gameserver.Model;

namespace Beldera.Tetrun {
	/// <summary>
	/// This class contains info about the game played - gameserver link for example.
	/// </summary>
	public static class Info {

		/// <summary>
		/// Base level for Tetrun calculation.
		/// </summary>
		public const int POINTS_BASE = 2000;

		/// <summary>
		/// Unlock all gesture purchase ID.
		/// </summary>
		public const string UNLOCK_ALL_GESTURES_ID = "com.tetrun.gestureall";

		/// <summary>
		/// Premium features purchase ID.
		/// </summary>
		public const string UNLOCK_PREMIUM = "com.tetrun.premium";

		private static int totalScore;
		private static int levelCache;

		/// <summary>
		/// From the total score, calculates the actual player level.
		/// </summary>
		/// <param name="totalScore">Total score.</param>
		public static int CalculateLevel(int totalScore) {
			// Integer division floors first; for 9000 points, 9000/2000 = 4, sqrt 2, so level 3.
			return Mathf.FloorToInt(Mathf.Sqrt(totalScore / POINTS_BASE)) + 1;
		}

		/// <summary>
		/// Calculates level limit - how many points are needed to reach this level.
		/// </summary>
		/// <param name="level">Level.</param>
		public static int GetLevelScoreLimit(int level) {
			// Inverse of CalculateLevel: level 3 needs 2×2×2000 = 8000 points.
			return (level - 1) * (level - 1) * POINTS_BASE;
		}

		/// <summary>
		/// Gets the basic game level.
		/// </summary>
		/// <returns>The level.</returns>
		public static int GetLevel() {
			// Reads the server statistic on every call; the cached fields are only written.
			totalScore = GameserverManager.LocalUser.GetStatistic("TOTAL_SCORE");
			levelCache = CalculateLevel(totalScore);
			return levelCache;
		}

		/// <summary>
		/// Gets the total score.
		/// </summary>
		/// <returns>The total score.</returns>
		public static int GetTotalScore() {
			return GameserverManager.LocalUser.GetStatistic("TOTAL_SCORE");
		}
	}
}

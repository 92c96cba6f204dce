/*
 * On start, a level-1 player has TOTAL_SCORE updated to 2001, one past the level-2 limit of 1 * 1
 * * 2000, and money raised to minMoneyOnStart.
 */
using UnityEngine;
using Beldera.Gameserver;
using System.Collections.Generic;
using Beldera.Tetrun;
using Beldera.Money;

public class MenuConsitenceCheck : MonoBehaviour {
	public int minMoneyOnStart = 500;

	public void Start() {
		if (Info.GetLevel() == 1) {
			// New player, check for statistics and money
			var user = GameserverManager.LocalUser;
			var dict = new Dictionary<string, int>() { {"TOTAL_SCORE", Info.GetLevelScoreLimit(2) + 1} };
			user.UpdateStatistics(dict);
			if (MoneyManager.GetMoneyAmount() < minMoneyOnStart) {
				MoneyManager.SetForceMoney(minMoneyOnStart);
			}
		}
	}
}

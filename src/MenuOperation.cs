/*
 * Menu actions, mostly show/hide pairs; GetMoreCoinsPopup, LeaderboardsShow and AchievementsShow
 * have no matching hide member.
 */
using UnityEngine;
public enum MenuOperation {
	ClothStoreShow,
	ClothStoreHide,
	GetMoreCoinsPopup,
	HomeShow,
	HomeHide,
	AboutShow,
	AboutHide,
	TowerShow,
	TowerHide,
	SettingsShow,
	SettingsHide,
	LeaderboardsShow,
	AchievementsShow,
	TricksShow,
	TricksHide
}

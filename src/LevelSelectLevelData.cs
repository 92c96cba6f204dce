/*
 * Level-select view state, plus a serializable record of each level's names, image and two
 * background colors.
 */
using UnityEngine;

public enum LevelSelectState { level, bonuses }
[System.Serializable]
public struct LevelInfo {
	public string name;
	public string levelName;
	public Sprite image;
	public Color background1;
	public Color background2;
}

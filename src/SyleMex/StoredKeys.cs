/*
 * Key names for persisted player data, with one enum for each stored value type: string arrays,
 * strings, int arrays, ints and floats.
 */
using Beldera.JSONBase;
namespace SyleMex{
	public enum StoredStringArray{wearableId,tutorialisedTricks}
	public enum StoredString{username,language}
	public enum StoredIntArray{storeIndexes,storeValues,wearableDefaults,bonusButtons,tutorialTricks,tutorialBasics,wearedIds}
	public enum StoredInt{lastGameScore,gameCount,money,tutorialDone}
	public enum StoredFloat{lastGameTime,totalDistanceRunned,musicVolume,soundVolume,gesturatorSize}
}

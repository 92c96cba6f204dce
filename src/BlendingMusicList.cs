/*
 * Asset listing Resources paths of clips, indexed by BlendingMusic ids.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "Blending music setup", menuName = "Beldera/Blending music setup")]
public class BlendingMusicList : ScriptableObject {
	public string[] resourcePaths;
}

using UnityEngine;

/// <summary>
/// Asset holding a sprite list, created from the "Beldera/icon list" menu.
/// </summary>
[CreateAssetMenu(fileName = "Icon list", menuName = "Beldera/icon list")]
public class IconList : ScriptableObject {
	public Sprite[] icons;
}

/*
 * An asset holding layer masks and matching layer names for falling and staying cubes.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GlobalTetrunSetup", menuName= "Beldera/Global tetrun setup")]
public class GlobalSettings : ScriptableObject {
	public LayerMask fallingCubeLayer;
    public LayerMask stayCubeLayer;
    public string fallingCubeLayerString;
    public string stayCubeLayerString;
}

/*
 * Three output targets: into a scene object, into mesh assets in place, or into a prefab.
 */
using UnityEngine;
namespace DigitalOpus.MB.Core{
	public enum MB2_OutputOptions {
		bakeIntoSceneObject,
		bakeMeshAssetsInPlace,
		bakeIntoPrefab
	}
	
}

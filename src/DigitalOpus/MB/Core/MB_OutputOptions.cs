using UnityEngine;

namespace DigitalOpus.MB.Core{
	/// <summary>
	/// Values follow declared order: bakeIntoPrefab 0, bakeMeshsInPlace 1, bakeTextureAtlasesOnly
	/// 2, bakeIntoSceneObject 3. In MB2_OutputOptions bakeIntoPrefab is 2 and bakeIntoSceneObject
	/// is 0, and the in-place member is spelled bakeMeshAssetsInPlace. A numeric cast between the
	/// two enums therefore swaps meanings, so map them by name.
	/// </summary>
	public enum MB_OutputOptions{					/// <summary>
												/// Prefabs: Bake to a prefab. The Combined Mesh is saved in
												/// Mesh Baker/BakedPrefab folder.
												/// 
												/// Scene Objects: The combined meshes are saved into the scene as children of
												/// the MB2_MeshBaker component on the same object.
												/// 
												/// Bake Mesh to Asset: the meshes can be saved directly to the asset folder.
												/// </summary>
												bakeIntoPrefab,
		/// <summary>
		/// Prefabs: The combined meshes are saved directly to their respective assets.
		/// 
		/// Scene Objects: The combined meshes are saved to the scene just like in the case
		/// of "BakeIntoSceneObjects" with the exception that the pivots of the combined meshes
		/// will be positioned to the origin.
		/// 
		/// Bake Mesh to Asset: the Baked Meshes will be the same as the source meshes.
		/// </summary>
		bakeMeshsInPlace,
												/// <summary>
												/// Prefabs: Does nothing to the mesh assets. Only builds the texture atlases.
												/// 
												/// Scene Objects: Combines the objects into meshes which are saved in the scene.
												/// Generates atlases. Does not remove objects or add any renderers to the scene.
												/// 
												/// Bake Mesh to Asset: Does nothing.
												/// </summary>
												bakeTextureAtlasesOnly,
												/// <summary>
												/// Prefabs: (Deprecated - no longer supported) The Combined Mesh is saved in
												/// Mesh Baker/BakedPrefab folder.
												/// 
												/// Scene Objects: The combined meshes are saved into the scene as children of
												/// the MB2_MeshBaker component on the same object.
												/// 
												/// Bake Mesh to Asset: The legacy bake option for combining meshes. Creates a
												/// new gameobject in the scene to receive the combined mesh and material. The parent
												/// object is optional.
												/// </summary>
												bakeIntoSceneObject
	}
}

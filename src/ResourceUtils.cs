/*
 * Static asset helpers. One filters everything loaded from a Resources path down to the
 * GameObjects that have a component T. The other builds a new Mesh from another mesh's vertex,
 * triangle, UV, normal, color and tangent arrays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Beldera;

public class ResourceUtils
{
	public static List<GameObject> LoadPrefabsContaining<T>(string path) where T : Component
	{
		List<GameObject> foundPrefabs = new List<GameObject>();
		var allPrefabs = Resources.LoadAll<UnityEngine.Object>(path);

		foreach (var item in allPrefabs)
		{
			if (item is GameObject)
			{
				var go = item as GameObject;
				if (go.GetComponent<T>() != null)
				{
					foundPrefabs.Add(go);
				}
			}
		}

		return foundPrefabs;
	}
	public static Mesh copyMesh(Mesh mesh)
	{
		return new Mesh
		{
			vertices = mesh.vertices,
			triangles = mesh.triangles,
			uv = mesh.uv,
			normals = mesh.normals,
			colors = mesh.colors,
			tangents = mesh.tangents,
		};
	}
}

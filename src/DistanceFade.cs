using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Simple RayDistance referece script
/// The script searches the sharedMaterials of the Renderer and updates to the distance
/// Of the transforms, than clamps together under a distance according to smallest distance - offset,
/// largest distance + offset. and clamps to this range.
/// </summary>
[RequireComponent(typeof(Renderer))]
[ExecuteInEditMode]
public class DistanceFade : MonoBehaviour
{
    //The transforms to get the distance from....
    public Transform[] transforms;

    //Offsets The result by x = x – xOffset, y = y + YOffset
    //clamps it to this new range
    public Vector2 offset;  

    //Calculate for the following applyOnShader. (don’t need to be in assets)
    public Shader applyOnShader;  

    //The final result
    private Vector2 result; 

    //The materials found and saved for fast conditional updating in lateUpdate
    private Material[] materials;

    //The camera transform. For distance calc. Between camera and game object
    private Transform cam;

	// Use this for initialization
	void Start ()
    {
        //Find the relevant materials in the renderer
        Renderer renderer = GetComponent<Renderer>();
        List<Material> iMats = new List<Material>();
        foreach(Material mat in renderer.sharedMaterials)
        {
            // Only materials whose shader is exactly applyOnShader are kept.
            if (mat.shader == applyOnShader)
            {
                iMats.Add(mat);
            }
        }

        //Saves the relevant materials for fast updating.
        materials = iMats.ToArray();

        // Resolved once, so a later change of main camera is not followed.
        cam = Camera.main.transform;
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Seeding min with float.MaxValue and max with 0 lets the first distance replace both.
        // With no transforms, x stays near float.MaxValue and y ends as offset.y.
        result = new Vector2(float.MaxValue, 0);
        //Iterate trough the tranforms, saving the maximum and minimum distance.
        for(int i = 0; i < transforms.Length;i++)
        {
            float dist = Vector3.Distance(cam.position, transforms[i].position);
            result.y = Mathf.Max(dist, result.y);
            result.x = Mathf.Min(dist, result.x);
        }

        //deduct offset from x
        result.x -= offset.x;

        //add offset tho y
        result.y += offset.y;

        //Update materials according to transforms
        for (int i = 0;i < materials.Length;i++)
        {
            // Distances 3 and 10 with offset (1, 2) give _FadeStart 2 and _FadeEnd 12. These are
            // shared materials, so every renderer using them gets these values.
            materials[i].SetFloat("_FadeStart", result.x);
            materials[i].SetFloat("_FadeEnd", result.y);
        }
	}
}

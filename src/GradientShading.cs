/*
 * Feeds a light position to a set of materials every frame, in the editor as well. The position is
 * a point distance units behind the light source's rotation, measured from the pivot plus
 * pivotOffset. It is written to each material's _LightSource vector. OnEnable turns the component
 * off if the light, materials or pivot are unassigned. When overwriteGloabalFog is set, it also
 * sets the global fog colour.
 */
using UnityEngine;
using AdvancedInspector;

[ExecuteInEditMode]
public class GradientShading : MonoBehaviour
{

    public Material[] mat;
    public Light lightSource;
    public Vector3 pivotOffset;
    private Transform lightTrans;
    public float distance;
    public Transform pivot;
    public bool overwriteGloabalFog;
    public Color globalFog;

    private int propID;
    private Vector4 lightSourceVector;
    void Start()
    {
        propID = Shader.PropertyToID("_LightSource");
    }
    void OnEnable()
    {
        if (lightSource == null || mat == null || pivot == null)
        {
            Debug.LogError("GradientShading: please assign all required references!");
            enabled = false;
        }
        else
        {
            lightTrans = lightSource.transform;
            enabled = true;
        }
        if (overwriteGloabalFog)
        {
            setFog();
        }
    }
    void Update()
    {
        // For example, a light with no rotation and a distance of 10 puts the point 10 units
        // behind the pivot along -Z.
        lightSourceVector = lightTrans.rotation * new Vector3(0f, 0f, -distance) + pivot.position + pivotOffset;
        for (int i = 0; i < mat.Length; i++)
        {
            mat[i].SetVector(propID, lightSourceVector);
        }
        // In the editor the fog colour is re-sent every frame, so inspector edits show at once.
        if (overwriteGloabalFog && Application.isEditor)
        {
            setFog();
        }
    }
    [Inspect]
    void setFog()
    {
        Shader.SetGlobalColor("_GlobalFogColor", globalFog);
    }

    void OnDrawGizmos()
    {
        if (mat != null && mat.Length > 0 && mat[0] != null)
        {
            Gizmos.color = Color.yellow;
            // Draws the point last computed in Update.
            Gizmos.DrawWireSphere(lightSourceVector, 0.1f);
        }

    }


}

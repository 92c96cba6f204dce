/*
 * Puts a pooled copy of a spawned part's current rotation mesh above the part as its child, and
 * tracks it per part handler. When the part falls, the copy slides back to the part's origin, is
 * then hidden, and its entry is dropped. Both steps run from level events subscribed in Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class PartShapeTrail : Singleton<PartShapeTrail>
{
    public ShapeTrails instances;
    public Vector2 alphaGradient;

    public int minQuality = 3;
    public float offset= 0.5f;
    public float fadOutSpeed= 0.15f;
    private Dictionary<PartHandler, MeshFilter> activeTrails = new Dictionary<PartHandler, MeshFilter>();

    public void Start()
    {
        LevelOperations.Instance.subscribe<PartSpawned>(MakeTrail);
        LevelOperations.Instance.subscribe<PartFalled>(PartFalled);
    }
    public void MakeTrail(PartSpawned e)
    {
        // Below the quality threshold no trail is made, so a later fall finds no entry and does
        // nothing.
        if(Quality.QualityManager.Quality < minQuality)
        {
            return;
        }
        var handler = e.handler;

        Mesh mesh = handler.part.meshes[handler.rotation];

        var color = SceneSet.Instance.actualScene.cubeColors[handler.rotation];

        var mf = instances.get();
        var mr = mf.GetComponent<MeshRenderer>();
        mr.enabled = true;
        mf.sharedMesh = mesh;
        var t = mf.transform;
        t.SetParent(e.handler.transform);
        t.localRotation = Quaternion.identity;
        t.localPosition = Vector3.up * offset;

        // Removing first lets a handler that spawns again replace its entry; Add alone throws on a
        // duplicate key.
        activeTrails.Remove(handler);
        activeTrails.Add(handler, mf);
    }

    public void PartFalled(PartFalled e)
    {
        if (activeTrails.ContainsKey(e.handler))
        {
            var etrail = activeTrails[e.handler];
            // The renderer is hidden only when the move back to local zero, driven with
            // fadOutSpeed, completes.
            ValueAnimator.ValAnimator.GetDefault().addAnimation(etrail.transform, new ValueAnimator.LocalPostion(Vector3.zero),fadOutSpeed, () =>
             {
                 etrail.GetComponent<MeshRenderer>().enabled = false;

             });
            activeTrails.Remove(e.handler);
        }
    }

    /// <summary>
    /// Copies the mesh and gives every vertex the given color with that source vertex's own alpha;
    /// the source colors array must reach vertexCount.
    /// </summary>
    static private Mesh GenerateTrail(Mesh mesh, Color color)
    {
        var m = Object.Instantiate(mesh);

        Color[] colors = new Color[m.vertexCount];
        for (int i = 0; i < m.vertexCount; i++)
        {
            color.a = mesh.colors[i].a;
            colors[i] = color;
        }

        m.colors = colors;

        return m;
    }
}

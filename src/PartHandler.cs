using System;
using UnityEngine;

/// <summary>
/// One piece: falls by itself to destinationY, is passed to the landed terrain just before it lands and stays
/// there. A touch drops it fast. Its position y is the height of its bottom row.
/// </summary>
public class PartHandler : MonoBehaviour, ITouchable
{
    [Serializable]
    public class Record
    {
        public int id;
        public int rotation;
        public int position;
        public float height;
        public bool stay;
    }

    public Part part;
    public int rotation;
    public int position;
    public bool stay;
    public float destinationY;
    public int[] terrainAfter;
    public TerrainGenerator terrainGenerator;
    public MeshRenderer renderer;
    public float fallSpeed = 8;
    public float touchSpeedMultiplier = 4;
    /// <summary>
    /// Height above its destination at which the piece counts as passed (its blocks join the landed terrain).
    /// </summary>
    public float passHeight = 0.5f;
    public bool touched;

    bool passed;

    void Update()
    {
        if (stay || part == null)
            return;
        float speed = fallSpeed * (touched ? touchSpeedMultiplier : 1) * TimeScaler.Instance.terrainTimeScale;
        Vector3 p = transform.position;
        p.y = Mathf.Max(destinationY, p.y - speed * Time.deltaTime);
        transform.position = p;
        if (!passed && p.y - destinationY <= passHeight)
            pass();
        if (p.y <= destinationY)
            land();
    }

    /// <summary>
    /// Puts the piece where it has landed already (a restored terrain).
    /// </summary>
    public void placeAt(float y)
    {
        transform.position = new Vector3(0, y, 0);
        destinationY = y;
        pass();
        land();
    }

    void pass()
    {
        passed = true;
        terrainGenerator.activeColumns.passToStay(this);
    }

    void land()
    {
        stay = true;
        terrainGenerator.activeColumns.setStay(this);
        int stayLayer = LayerMask.NameToLayer("staycubes");
        foreach (Transform t in GetComponentsInChildren<Transform>())
            t.gameObject.layer = stayLayer;
    }

    public bool isPassed()
    {
        return passed;
    }

    /// <summary>
    /// A finger on a falling piece drops it fast.
    /// </summary>
    public void touch()
    {
        if (stay || touched)
            return;
        touched = true;
        if (PartTrail.Exists)
            PartTrail.Instance.EnableOnPart(this);
        LevelOperations.Instance.call(new PartTouched(this));
    }

    /// <summary>
    /// Takes the piece off the tower, as particles; the terrain is scanned again.
    /// </summary>
    public void delete()
    {
        if (part == null)
            return;
        if (CubeToParticles.Exists)
            CubeToParticles.Instance.replaceHandler(this);
        terrainGenerator.activeColumns.destroy(this);
        terrainGenerator.handlers.Remove(this);
        part = null;
        Destroy(gameObject);
        terrainGenerator.ScanTerrain();
    }

    public void setMaterial(Material material)
    {
        foreach (Renderer r in GetComponentsInChildren<Renderer>())
            r.sharedMaterial = material;
    }

    public void SetTrigger(bool trigger)
    {
        foreach (Collider c in GetComponentsInChildren<Collider>())
            c.isTrigger = trigger;
    }

    public Record getRecord()
    {
        return new Record() { id = part.id, rotation = rotation, position = position, height = transform.position.y, stay = stay };
    }

    public static void drawCube(int step, float height)
    {
        Gizmos.DrawWireCube(CollisionResolver.toWorldPos(CollisionResolver.getPositionAngle(step), height + 0.5f), Vector3.one);
    }
}

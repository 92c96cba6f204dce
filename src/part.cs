/*
 * Holds serializable part data: a part is a set of whole-number cells in defaultVectors, plus
 * per-rotation meshes and front, rear and top mesh grids. For each of the four 90-degree
 * rotations, Part derives the rotated cells, each column's lowest cell (shapes) and each column's
 * top edge (heights). init builds these, either from the constructor or lazily from the three
 * getters. FlatPart picks a random rotation from its list, and PartCollider lists sized blocks per
 * rotation.
 */
using UnityEngine;
using AdvancedInspector;

[System.Serializable]
public struct FlatPart
{
    public int id;
    public Rotation[] rotation;
    public Rotation getRotation()
    {
        // Random.Range with int arguments excludes the upper bound, so any entry can be returned.
        return rotation[Random.Range(0,rotation.Length)];
    }
    public override string ToString()
    {
        return "id:"+id+" rotation: "+rotation;
    }

}
[System.Serializable]
public class PartDictionary : UDictionary<int, Part>
{

}
[System.Serializable]
public class PartColliderDictionary : UDictionary<int, PartCollider>
{

}

[System.Serializable]
public class PartMesh
{
    [SerializeField]
    public MeshArray[] topParts;
    [SerializeField]
    public MeshArray[] frontParts;
    [SerializeField]
    public MeshArray[] rearParts;
}
[System.Serializable]
public class MeshArray
{
    public Mesh[] mesh;
}
[System.Serializable]
public class PartCollider
{
    [System.Serializable]
    public class Block
    {
        public Vector2 size;
        public Vector2 position;
    }
    [System.Serializable]
    public class Rotation
    {
        public Block[] blocks;
    }

    public Rotation[] rotations;
}

[System.Serializable]
public class Part
{
    //Dane per part
    public int id;
    public Vector2[] defaultVectors;
    /// <summary>
    /// One flag per 90-degree rotation step, read by index in init.
    /// </summary>
    [Collection(EnumType = typeof(Rotations))]
    public bool[] allowedRotations = { true, true, true, true };

    //Computed
    protected Vector2[][] _vectors;
    protected int[][] _shapes;
    protected int[][] _heights;

    //Budowane z zewnątrz
    public Mesh[] meshes;
    public PartMesh[] parts;

    public Part()
    {
    }

    public Part(int id, Vector2[] newVectors, Mesh[] meshes = null, Mesh[][][] frontParts = null, Mesh[][][] rearParts = null, Mesh[][][] topParts = null)
    {
        this.id = id;
        this.meshes = meshes;

        // frontParts sets the outer and inner lengths (none without it); rearParts and topParts must
        // be at least as long in both dimensions.
        parts = new PartMesh[frontParts == null ? 0 : frontParts.Length];
        for (int j = 0; j < parts.Length; j++)
        {
            parts[j] = new PartMesh();
            parts[j].topParts = new MeshArray[frontParts[j].Length];
            parts[j].frontParts = new MeshArray[frontParts[j].Length];
            parts[j].rearParts = new MeshArray[frontParts[j].Length];
            for (int i = 0; i < frontParts[j].Length; i++)
            {
                parts[j].frontParts[i] = new MeshArray();
                parts[j].rearParts[i] = new MeshArray();
                parts[j].topParts[i] = new MeshArray();
                parts[j].frontParts[i].mesh= frontParts[j][i];
                parts[j].rearParts[i].mesh = rearParts[j][i];
                parts[j].topParts[i].mesh = topParts[j][i];
            }
        }

        this.defaultVectors = newVectors;
        init();
    }

    public Vector2[][] vectors
    {
        get
        {
            // The cache is rebuilt when missing or when its first rotation is null.
            if (_vectors == null || _vectors[0] == null)
            {
                init();
            }
            return _vectors;
        }
    }

    public int[][] shapes
    {
        get
        {
            if (_shapes == null || _shapes[0] == null)
            {
                init();
            }
            return _shapes;
        }
    }

    public int[][] heights
    {
        get
        {
            if (_heights == null || _heights[0] == null)
            {
                init();
            }
            return _heights;
        }
    }

    public override string ToString()
    {
        return "id:" + id + " size: " + (defaultVectors == null ? 0 : defaultVectors.Length);
    }

    private void init()
    {
        _shapes = new int[4][];
        _heights = new int[4][];
        _vectors = new Vector2[4][];

        // Ends as the highest allowed rotation index, since the loop counts upward; it stays 0
        // when none is allowed.
        int lastUsedRotaion = 0;
        for (int i = 0; i < 4; i++)
        {
            if (allowedRotations[i])
            {
                _vectors[i] = Rotate(defaultVectors, i*90);
                _shapes[i] = GetShape(_vectors[i]);
                _heights[i] = GetHeights(_vectors[i]);
                lastUsedRotaion = i;
            }
        }

        for (int i = 0; i < 4; i++)
        {
            if (!allowedRotations[i])
            {
                // Disallowed rotations share that rotation's array instances rather than copies.
                _shapes[i] = _shapes[lastUsedRotaion];
                _heights[i] = _heights[lastUsedRotaion];
                _vectors[i] = _vectors[lastUsedRotaion];
                // meshes must be non-null and reach this index whenever a rotation is disallowed.
                meshes[i] = meshes[lastUsedRotaion];
            }
        }
    }

    /// <summary>
    /// For each column x from 0 to max.x, stores the lowest rounded y among its cells, or -1 when
    /// the column is empty. Cells (0,0), (0,1), (1,1) give [0, 1]. Coordinates must be
    /// non-negative, since x indexes the array directly.
    /// </summary>
    public int[] GetShape(Vector2[] data)
    {
        Vector2 max = GetMax(data);
        int[] val = new int[((int)max.x) + 1];
        for (int i = 0; i <= max.x; i++)
        {
            val[i] = -1;
        }
        for (int i = 0; i < data.Length; i++)
        {
            if (data[i].y < val[(int)data[i].x] || val[(int)data[i].x] == -1)
            {
                val[(int)data[i].x] = Mathf.RoundToInt(data[i].y);
            }
        }
        return val;
    }

    /// <summary>
    /// Works like GetShape but keeps each column's highest y plus one, its top edge; the same cells
    /// give [2, 2].
    /// </summary>
    public int[] GetHeights(Vector2[] data)
    {
        Vector2 max = GetMax(data);
        int[] val = new int[((int)max.x) + 1];

        for (int i = 0; i <= max.x; i++)
        {
            val[i] = -1;
        }

        for (int i = 0; i < data.Length; i++)
        {
            if (data[i].y + 1 > val[(int)data[i].x] || val[(int)data[i].x] == -1)
            {
                val[(int)data[i].x] = Mathf.RoundToInt(data[i].y) + 1;

            }
        }
        return val;
    }

    /// <summary>
    /// Starts from zero, so the result is never negative and empty input gives (0, 0).
    /// </summary>
    public Vector2 GetMax(Vector2[] data)
    {
        float x = 0;
        float y = 0;
        foreach (var item in data)
        {
            x = item.x > x ? item.x : x;
            y = item.y > y ? item.y : y;
        }
        return new Vector2(x, y);
    }

    /// <summary>
    /// Rotates each cell about the origin with the standard formula, then shifts it back to
    /// non-negative coordinates using the unrotated maximum. At 90 degrees (x, y) becomes (max.y -
    /// y, x); with max (1, 1), the cell (0, 1) lands on (0, 0). At 180 it becomes (max.x - x, max.y
    /// - y), at 270 (y, max.x - x), and any other angle gets no shift.
    /// </summary>
    private Vector2[] Rotate(Vector2[] data, float deg)
    {
        float rad = deg * Mathf.Deg2Rad;
        Vector2[] n = new Vector2[data.Length];
        Vector2 max = GetMax(data);
        for (int i = 0; i < data.Length; i++)
        {
            n[i].x = (data[i].x * Mathf.Cos(rad)) - (data[i].y * Mathf.Sin(rad));
            n[i].y = (data[i].x * Mathf.Sin(rad)) + (data[i].y * Mathf.Cos(rad));
            if (deg == 90f)
            {
                n[i].x += max.y;
            }
            else if (deg == 180f)
            {
                n[i].x += max.x;
                n[i].y += max.y;
            }
            else if (deg == 270)
            {
                n[i].y += max.x;
            }

            // Rounding removes float error, since the cosine of 90 degrees is not exactly zero.
            // This keeps cells on whole coordinates for the integer indexing in GetShape and
            // GetHeights.
            n[i].x = Mathf.Round(n[i].x);
            n[i].y = Mathf.Round(n[i].y);
        }
        return n;
    }
}

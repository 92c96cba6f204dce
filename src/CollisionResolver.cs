using System;
using UnityEngine;

/// <summary>
/// Geometry of the ring tower and snapping of body points onto its blocks. Column s spans the angles
/// [s * angleStep, (s + 1) * angleStep) and height row h spans [h * blockHeight, (h + 1) * blockHeight).
/// A position at angle a lies at (r cos a, y, r sin a).
/// </summary>
public class CollisionResolver : MonoBehaviour
{
    public enum mode { all, verticalActive, horizontalActive }

    [Serializable]
    public struct CorrectedData
    {
        public bool corrected;
        public Vector3 correctedPosition;
        public Vector3 originalPosition;
        public int step;
        public mode mode;
        public float posAngle;
    }

    public struct CorrectionDirection
    {
        public float angle;
        public float height;
    }

    // Defaults of a 30-column tower, replaced from the Level in Awake.
    static int circleSteps = 30;
    static float blockHeight = 1f;
    static float radius = 30f / (2f * Mathf.PI);
    static float angleStep { get { return 360f / circleSteps; } }

    /// <summary>
    /// Degrees per unit of length on the ring, and the reverse.
    /// </summary>
    public static float lengthToAngle { get { return 360f / (2f * Mathf.PI * radius); } }
    public static float angleToLength { get { return 2f * Mathf.PI * radius / 360f; } }

    /// <summary>
    /// Height above the top of a block that still snaps hands and feet down onto it.
    /// </summary>
    public float snapDistance = 0.1f;

    TerrainGenerator generator;

    void Awake()
    {
        Level level = Level.Instance;
        circleSteps = level.circleSteps;
        blockHeight = level.blockHeight;
        radius = level.circleSteps * level.blockHeight / (2 * Mathf.PI);
    }

    TerrainGenerator terrain
    {
        get
        {
            if (generator == null)
                generator = Level.Instance.terrain;
            return generator;
        }
    }

    public static int normalizeStep(int step)
    {
        return ((step % circleSteps) + circleSteps) % circleSteps;
    }

    static float normalizeAngle(float angle)
    {
        angle %= 360f;
        return angle < 0 ? angle + 360f : angle;
    }

    public static int getStep(float angle)
    {
        return normalizeStep(Mathf.FloorToInt(normalizeAngle(angle) / angleStep));
    }

    public static int getStep(Vector3 position)
    {
        return getStep(getPositionAngle(position));
    }

    public static float getPositionAngle(Vector3 position)
    {
        return normalizeAngle(Mathf.Atan2(position.z, position.x) * Mathf.Rad2Deg);
    }

    /// <summary>
    /// Angle of the centre of a column.
    /// </summary>
    public static float getPositionAngle(int step)
    {
        return (normalizeStep(step) + 0.5f) * angleStep;
    }

    /// <summary>
    /// Position within the column, 0 at the edge the runner enters by and 1 at the edge it leaves by:
    /// dirAngle >= 0 runs towards growing angles.
    /// </summary>
    public static float getStepPosition(float posAngle, float dirAngle)
    {
        float inStep = normalizeAngle(posAngle) / angleStep;
        inStep -= Mathf.Floor(inStep);
        return dirAngle >= 0 ? inStep : 1f - inStep;
    }

    public static Vector3 toWorldPos(float angle, float height, float radius = -1f)
    {
        if (radius < 0)
            radius = CollisionResolver.radius;
        float rad = angle * Mathf.Deg2Rad;
        return new Vector3(Mathf.Cos(rad) * radius, height, Mathf.Sin(rad) * radius);
    }

    public static int heightToStepHeight(float height)
    {
        return Mathf.FloorToInt(height / blockHeight);
    }

    /// <summary>
    /// Columns between two steps the short way round the ring.
    /// </summary>
    public static int DeltaStep(int from, int to)
    {
        int d = normalizeStep(to - from);
        return Mathf.Min(d, circleSteps - d);
    }

    /// <summary>
    /// Landed blocks and the ground under the tower (rows below 0).
    /// </summary>
    public bool isInTerrain(int step, int height)
    {
        return height < 0 || height < terrain.stayTerrain[normalizeStep(step)];
    }

    public bool isInTerrain(Vector3 position)
    {
        return isInTerrain(getStep(position), heightToStepHeight(position.y));
    }

    /// <summary>
    /// Height above the landed blocks of the column; negative inside them.
    /// </summary>
    public float getVDistanceFromTerrain(float y, int step)
    {
        return y - terrain.stayTerrain[normalizeStep(step)] * blockHeight;
    }

    public bool isInFallingTerrain(int step, float y)
    {
        float bottom, top;
        return fallingCell(step, y, out bottom, out top) != null;
    }

    /// <summary>
    /// The falling part whose block in the column holds the height, with the block's bottom and top.
    /// </summary>
    PartHandler fallingCell(int step, float y, out float bottom, out float top)
    {
        bottom = top = 0;
        step = normalizeStep(step);
        ColumnQueue queue = terrain.activeColumns.strictActiveFallings[step];
        foreach (PartHandler handler in queue)
        {
            if (handler == null || handler.stay || handler.part == null)
                continue;
            int c = normalizeStep(step - handler.position);
            int[] lows = handler.part.shapes[handler.rotation];
            if (c >= lows.Length || lows[c] < 0)
                continue;
            bottom = handler.transform.position.y + lows[c] * blockHeight;
            top = handler.transform.position.y + handler.part.heights[handler.rotation][c] * blockHeight;
            if (y >= bottom && y < top)
                return handler;
        }
        return null;
    }

    /// <summary>
    /// Moves a point out of the blocks: up onto a landed block it sank into, down below or sideways
    /// out of a falling one (whichever is nearer, sideways towards the body at direction.angle).
    /// Mode 1 (verticalActive) also snaps a point hovering just above a landed block down onto it.
    /// The step reported is the column the point was in, so after a push out of a falling part it is that part's column.
    /// </summary>
    public CorrectedData alignPosition(Vector3 position, CorrectedData last, CorrectionDirection direction, mode mode)
    {
        CorrectedData data = new CorrectedData();
        data.originalPosition = position;
        data.correctedPosition = position;
        data.mode = CollisionResolver.mode.all;
        data.posAngle = getPositionAngle(position);
        data.step = getStep(data.posAngle);
        float r = new Vector2(position.x, position.z).magnitude;
        float ground = terrain.stayTerrain[data.step] * blockHeight;
        float bottom, top;
        if (fallingCell(data.step, position.y, out bottom, out top) != null)
        {
            float side = Mathf.DeltaAngle(data.posAngle, direction.angle) >= 0 ? 1 : -1;
            float edge = side > 0 ? (data.step + 1) * angleStep : data.step * angleStep;
            float sideDepth = Mathf.Abs(Mathf.DeltaAngle(data.posAngle, edge)) * angleToLength;
            if (position.y - bottom <= sideDepth)
            {
                data.correctedPosition.y = bottom - 0.001f;
                data.mode = CollisionResolver.mode.verticalActive;
            }
            else
            {
                data.posAngle = edge + side * 0.001f;
                data.correctedPosition = toWorldPos(data.posAngle, position.y, r);
                data.mode = CollisionResolver.mode.horizontalActive;
            }
            data.corrected = true;
        }
        else if (position.y < ground || (mode == CollisionResolver.mode.verticalActive && position.y - ground < snapDistance))
        {
            data.correctedPosition.y = ground;
            data.corrected = position.y != ground;
        }
        return data;
    }

    public Vector3 alignPosition(Vector3 position, Vector3 reference, mode mode, out float posAngle, out int step, out float stepPosition, out int height, out mode resultMode, bool useLast)
    {
        CorrectionDirection direction = new CorrectionDirection();
        direction.angle = getPositionAngle(reference);
        direction.height = reference.y;
        CorrectedData data = alignPosition(position, new CorrectedData(), direction, mode);
        posAngle = data.posAngle;
        step = data.step;
        stepPosition = getStepPosition(posAngle, 1f);
        height = heightToStepHeight(data.correctedPosition.y);
        resultMode = data.mode;
        return data.correctedPosition;
    }
}

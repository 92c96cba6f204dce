using UnityEngine;

/// <summary>
/// Cylinder coordinates on the tower: column, angle and height. A negative height means "no position".
/// </summary>
public struct RoundVector
{
    public int step;
    public float posAngle;
    public float height;

    public RoundVector(int step, float height)
    {
        this.step = CollisionResolver.normalizeStep(step);
        this.posAngle = CollisionResolver.getPositionAngle(step);
        this.height = height;
    }

    public RoundVector(float posAngle, float height)
    {
        this.step = CollisionResolver.getStep(posAngle);
        this.posAngle = posAngle;
        this.height = height;
    }

    public static RoundVector FromVector(Vector3 position)
    {
        return new RoundVector(CollisionResolver.getPositionAngle(position), position.y);
    }

    public Vector3 GetVector()
    {
        return CollisionResolver.toWorldPos(posAngle, height);
    }
}

/*
 * Moves an object around the level's circle in a set direction, starting half a circle from the
 * player's step. Its height eases toward one unit above the highest terrain among the current step
 * and the next two steps ahead, so it climbs before reaching a rise. Every frame, each listed part
 * also spins about its own axes at its set speeds.
 */
using UnityEngine;

public class OldBonusPoint : MonoBehaviour
{
    public float speed = 1f;
    public float smooth = 1f;
    public MotionControl.Direction direction;
    [SerializeField]
    public AnimatedPart[] parts;
    float positionAngle;
    private int step;
    private float stepPosition;
    private float height;
    private TerrainGenerator terrain;


    void Start()
    {
        positionAngle = -CollisionResolver.normalizeStep(Level.Instance.Mc.stepCorrected + Level.Instance.circleSteps / 2) * CollisionResolver.lengthToAngle;
        terrain = Level.Instance.terrain;
    }

    void Update()
    {
        // speed is given in steps per second and is turned into an angle with lengthToAngle.
        positionAngle += -(int)direction * CollisionResolver.lengthToAngle * speed * Time.deltaTime;
        step = CollisionResolver.getStep(positionAngle);
        stepPosition = CollisionResolver.getStepPosition(positionAngle, 1f);

        int requiredHeight = Mathf.Max(terrain.terrain[CollisionResolver.normalizeStep(step + (int)direction)], terrain.terrain[CollisionResolver.normalizeStep(step + (int)direction * 2)], terrain.terrain[step]);

        // The lerp factor grows with both smooth and speed, so a faster point follows the terrain
        // more tightly.
        height = Mathf.Lerp(transform.position.y, requiredHeight + 1, Time.deltaTime * smooth * speed);
        transform.position = CollisionResolver.toWorldPos(positionAngle, height);
        for (int i = 0; i < parts.Length; i++)
        {
            parts[i].transform.Rotate(Vector3.up, Time.deltaTime * parts[i].rotationSpeed.y);
            parts[i].transform.Rotate(Vector3.forward, Time.deltaTime * parts[i].rotationSpeed.z);
            parts[i].transform.Rotate(Vector3.right, Time.deltaTime * parts[i].rotationSpeed.x);
        }
    }
    [System.Serializable]
    public class AnimatedPart
    {
        public Transform transform;
        public Vector3 rotationSpeed;
    }
}

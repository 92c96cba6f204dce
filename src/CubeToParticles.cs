using UnityEngine;
using System.Collections.Generic;
using AdvancedInspector;

/// <summary>
/// Turns a placed part into particles laid out around the level's circle. For each cell vector of
/// the part's current rotation, it emits numberOfSeparateParts particles. It reads them back, gives
/// them the cell's world position, rotation, colour and a random seed from a preset pool, and
/// writes them back. Calls made in the same frame are gathered in a cache, so every part replaced
/// in that frame stays in the particle set.
/// </summary>
public class CubeToParticles : Singleton<CubeToParticles>
{
    public float rotationOffset = 90;
    public float rotationMultiplier = -1;
    public float radiusOffset = -0.5f;
    public float heightOffset = 0.5f;
    public float posAngleOffset = 0.065f;
    /// <summary>
    /// Number of particles made per cell of the part.
    /// </summary>
    public int numberOfSeparateParts = 3;
    /// <summary>
    /// Per-particle seed pools. Entry j supplies the seeds for the j-th particle of every cell.
    /// </summary>
    [SerializeField]
    public RandomSeed[] randomSeeds;
    public ParticleSystem particles;
    public uint[] findHelper;
    public PartHandler testHandler;
    private ParticleSystem.Particle[] parts;
    private int lastFrame = 0;
    public ParticleSystem Particles
    {
        get
        {
            if (particles == null)
            {
                particles = GetComponent<ParticleSystem>();
            }
            return particles;
        }
    }
    
    void Start()
    {

    }
    [Inspect]
    void testReplacePartHandler()
    {
        replaceHandler(testHandler);
    }
    List<ParticleSystem.Particle> particlesCahce = new List<ParticleSystem.Particle>();
    public void replaceHandler(PartHandler handler)
    {
        Vector2[] vectors = handler.part.vectors[handler.rotation];
        Particles.Emit(vectors.Length * numberOfSeparateParts);
        parts = new ParticleSystem.Particle[vectors.Length * numberOfSeparateParts];
        Particles.GetParticles(parts);
        // Particles are indexed as cell * numberOfSeparateParts + part. With 3 parts per cell,
        // cell 2, part 1 has index 7.
        for (int i = 0; i < vectors.Length; i++)
        {
            // The cell's x offset is rounded to a whole step before being turned into an angle
            // around the circle.
            float posAngle = CollisionResolver.getPositionAngle(handler.position + Mathf.RoundToInt(vectors[i].x)) + posAngleOffset;
            Vector3 position = CollisionResolver.toWorldPos(posAngle, handler.transform.position.y + vectors[i].y + heightOffset, Level.Instance.radius + radiusOffset);
            Color32 color = handler.part.meshes[handler.rotation].colors[0];
            for (int j = 0; j < numberOfSeparateParts; j++)
            {
                int index = i * numberOfSeparateParts + j;
                parts[index].position = position;
                // With the default multiplier of -1 and offset of 90, the yaw is 90 minus the
                // angle.
                parts[index].rotation3D = new Vector3(0f, posAngle * rotationMultiplier + rotationOffset, 0f);
                parts[index].startSize = 1f;
                parts[index].startColor = color;

                if (randomSeeds.Length > j)
                {
                    parts[index].randomSeed = randomSeeds[j].seeds[UnityEngine.Random.Range(0, randomSeeds[j].seeds.Length)];
                }
            }
        }
        // SetParticles replaces the whole set, so a second call in the same frame resubmits the
        // earlier particles too. A new frame starts the cache over.
        if(lastFrame == Time.frameCount)
        {
            particlesCahce.AddRange(parts);
            Particles.SetParticles(particlesCahce.ToArray(), particlesCahce.Count);
        }
        else
        {
            particlesCahce.Clear();
            particlesCahce.AddRange(parts);
            Particles.SetParticles(parts, vectors.Length * numberOfSeparateParts);
        }

        lastFrame = Time.frameCount;

    }
    void emit(RoundVector position)
    {
        Vector3 weldPosition = position.GetVector();
        // Emits three white particles of size 1, each living 1 s, at the rounded position.
        for (int i = 0; i < 3; i++)
        {
            ParticleSystem.EmitParams param = new ParticleSystem.EmitParams();
            param.position = weldPosition;
            param.startColor = Color.white;
            param.startLifetime = 1f;
            param.startSize = 1f;
            Particles.Emit(param, 1);
        }

    }
    [System.Serializable]
    public struct RandomSeed
    {
        public uint[] seeds;
    }
}

/*
 * Advances the attached particle system by unscaled frame time each frame, so it keeps playing
 * when the time scale is zero.
 */
using UnityEngine;

public class UnscalledParticle : MonoBehaviour
{
    private ParticleSystem part;

    private void Start()
    {
        this.part = GetComponent<ParticleSystem>();
    }

    void Update()
    {
        part.Simulate(Time.unscaledDeltaTime, true, false);
    }

}

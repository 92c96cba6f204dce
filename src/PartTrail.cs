/*
 * Runs a particle trail from a moving part's mesh renderer. EnableOnPart aims the emission shape
 * at the part's renderer, picks the colour and turns the component on. Update watches the part;
 * once it stays, emission stops, onSpeededUpCubeEnd fires, and the component turns off 0.3 s
 * later.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(ParticleSystem))]
public class PartTrail : Singleton<PartTrail>
{

    private ParticleSystem particles;
    public Color colorToLerp;
    public bool colorFromShape;
    public UnityEvent onSpeededUpCubeEnd;

    private PartHandler part;
    public void Awake()
    {
        particles = GetComponent<ParticleSystem>();
    }
    public void EnableOnPart(PartHandler partForTrail)
    {
        part = partForTrail;
        var emission = particles.emission;
        emission.enabled = true;
        var shape = particles.shape;
        shape.shapeType = ParticleSystemShapeType.MeshRenderer;
        shape.meshRenderer = partForTrail.renderer;
        var main = particles.main;
        
        // The colour comes from the part's mesh or from the scene's cube colours, indexed by
        // rotation. colorToLerp's alpha sets how much of colorToLerp is blended in.
        Color color = colorFromShape ? partForTrail.part.meshes[partForTrail.rotation].colors[0] : SceneSet.Instance.actualScene.cubeColors[partForTrail.rotation];
        color.a = 255;
        main.startColor = Color.Lerp(color, colorToLerp, colorToLerp.a);

        // Cancels a pending delayledEnd, so a trail restarted within 0.3 s is not switched off.
        CancelInvoke();
        enabled = true;
    }
    public void Update()
    {
        if(part == null)
        {
            enabled = false;
            return;
        }
        if (part.stay)
        {
            var emission = particles.emission;
            emission.enabled = false;
            part = null;
            onSpeededUpCubeEnd.Invoke();
            Invoke("delayledEnd", 0.3f);
        }
    }
    public void delayledEnd()
    {
        enabled = false;
    }

}

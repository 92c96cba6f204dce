/*
 * Scales one particle system's emission and color-over-lifetime alpha by an amount from 0 to 1,
 * then passes the same amount to every entry in subParticles. Init runs once: it caches the system
 * and its emission module, records whether the object is active, and copies the gradient's alpha
 * keys into an untouched original set and a working set with the same times. setAmount calls Init
 * when ps is still null. It then switches emission and the object's active state at a 0.05
 * threshold, and rewrites the working alpha as original alpha times amount.
 */
using UnityEngine;
using AdvancedInspector;

[RequireComponent(typeof(ParticleSystem))]
public class AmbientParticle : MonoBehaviour
{
    private ParticleSystem ps;
    private ParticleSystem.EmissionModule em;

    public ParticleSystem.MinMaxGradient gradientColor;

    [Inspect] private GradientAlphaKey[] originalAlpha;
    [Inspect] private GradientAlphaKey[] modifiedAlpha;

    public float debugAmount;
    public AmbientParticle[] subParticles;
    private bool inited = false;
    private bool activated = false;

    public bool updateGradientAlpha = true;

    private void Awake() {
        Init();
    }

    [Inspect]
    private void Init() {
        // Awake and setAmount can both reach Init, so the guard keeps originalAlpha from ever
        // being recopied from an already scaled gradient.
        if (inited) return;
        inited = true;
        ps = GetComponent<ParticleSystem>();
        em = ps.emission;
        activated = ps.gameObject.activeSelf;

        gradientColor = ps.colorOverLifetime.color;
        originalAlpha = new GradientAlphaKey[gradientColor.gradient.alphaKeys.Length];
        modifiedAlpha = new GradientAlphaKey[originalAlpha.Length];
        for (int i = 0; i < gradientColor.gradient.alphaKeys.Length; i++)
        {
            originalAlpha[i] = new GradientAlphaKey(gradientColor.gradient.alphaKeys[i].alpha, gradientColor.gradient.alphaKeys[i].time);
            // The working keys keep the original times and start at alpha 0; setAmount fills in
            // the real alpha later.
            modifiedAlpha[i] = new GradientAlphaKey(0, originalAlpha[i].time);
        }
    }

    [Inspect]
    public void DebugPrint()
    {
        Debug.Log("original");
        DebugPrintKeys(originalAlpha);
        Debug.Log("modified");
        DebugPrintKeys(modifiedAlpha);
    }

    public void DebugPrintKeys(GradientAlphaKey[] keys)
    {
        for (int i = 0; i < keys.Length; i++)
        {
            Debug.Log(keys[i].alpha + " - " + keys[i].time);
        }
    }

    public void setAmount(float amount) {
        // In edit mode the call does nothing, so inspector previews never change the asset's
        // gradient.
        if (!Application.isPlaying) return;
        if (ps == null) Init();
        // Out-of-range input is pinned, e.g. 1.4 becomes 1, so scaled alpha never exceeds the
        // original.
        amount = Mathf.Clamp01(amount);
        debugAmount = amount;

        // Below 0.05 the system stops emitting and its object is hidden; 0.05 and above turns both
        // back on.
        if (amount < 0.05f) {
            em.enabled = false;

            // The activated flag keeps SetActive from being called again while the state is
            // already right.
            if (activated) {
                ps.gameObject.SetActive(false);
                activated = false;
            }
        } else {
            if (!activated) {
                ps.gameObject.SetActive(true);
                activated = true;
            }
            
            var e = ps.emission;
            e.enabled = true;
        }

        if (updateGradientAlpha)
        {
            for (int j = 0; j < modifiedAlpha.Length; j++)
            {
                // Each working key is the original alpha times amount, e.g. original 0.8 with
                // amount 0.5 gives 0.4.
                modifiedAlpha[j].alpha = originalAlpha[j].alpha*amount;
            }
            gradientColor.gradient.alphaKeys = modifiedAlpha;

            var colorOverLife = ps.colorOverLifetime;
            // Assigning the MinMaxGradient back through the module is what pushes the rewritten
            // keys into the running system.
            colorOverLife.color = gradientColor;
        }

        for (int j = 0; j < subParticles.Length; j++)
        {
            // Children receive the clamped amount and apply their own threshold and alpha scaling.
            subParticles[j].setAmount(amount);
        }
        
        
    }


    
}

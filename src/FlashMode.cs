using UnityEngine;

/// <summary>
/// The flash bonus: for bonusDuration seconds the runner runs faster under a shield of shieldStrength.
/// </summary>
public class FlashMode : MonoBehaviour
{
    public bool isActive;
    public int shieldStrength = 1;
    public float bonusDuration = 5;
    public float speedMultiplier = 1.5f;

    MotionControl mc;
    float normalSpeed;

    public void Enable()
    {
        if (isActive)
            return;
        mc = GetComponent<MotionControl>();
        isActive = true;
        normalSpeed = mc.runSpeed;
        mc.runSpeed = normalSpeed * speedMultiplier;
        GetComponent<ShieldField>().Enable(true, shieldStrength);
        Invoker.InvokeDelayed(Disable, bonusDuration, TimeType.GameTime);
    }

    void Disable()
    {
        isActive = false;
        mc.runSpeed = normalSpeed;
        GetComponent<ShieldField>().Enable(false, 0);
    }
}

using UnityEngine;

/// <summary>
/// The runner's shield: while active it takes the hits that would kill the runner, one per point of strength.
/// </summary>
public class ShieldField : MonoBehaviour
{
    public bool isShieldActive;
    public int strength;
    /// <summary>
    /// The visible shield, shown while active.
    /// </summary>
    public GameObject field;
    public float blinkInterval = 0.2f;

    /// <summary>
    /// Switches the shield on with the given strength, or off.
    /// </summary>
    public void Enable(bool enable, int strength)
    {
        CancelInvoke();
        isShieldActive = enable && strength != 0;
        this.strength = strength;
        if (field != null)
            field.SetActive(isShieldActive);
    }

    /// <summary>
    /// Blinks for the warning time, then sets the strength; a strength below 1 switches the shield off.
    /// </summary>
    public void DisableWithWarning(float warningTime, int strength)
    {
        if (!isShieldActive)
            return;
        InvokeRepeating("blink", 0, blinkInterval);
        Invoker.InvokeDelayed(() => Enable(strength > 0, strength), warningTime, TimeType.GameTime);
    }

    void blink()
    {
        if (field != null)
            field.SetActive(!field.activeSelf);
    }

    /// <summary>
    /// A hit taken: one point less; at none left the shield goes.
    /// </summary>
    public void hit()
    {
        strength--;
        if (strength <= 0)
            Enable(false, 0);
    }
}

/*
 * Two bonus handlers that put the player into a protected state. ActivateShield turns on the
 * scene's ShieldField for a time taken from the bonus setup, and ActivateFlash turns on FlashMode
 * instead. Each keeps a static activation counter that is reset in Awake. Their CanBeSpawned
 * checks keep the two exclusive: neither spawns while either effect is running or while a point of
 * either type is already on the track. The flash also needs twice the shield count to exceed its
 * own count.
 */
using UnityEngine;

public class ActivateShield : Bonusator.BonusHandler 
{
    /// <summary>
    /// Shared by every instance and read by ActivateFlash.CanBeSpawned to limit how often the flash
    /// appears.
    /// </summary>
    public static int appearCount = 0;
    private ShieldField playerField;
	private FlashMode flashMode;
	public int lives = 3;
	public float wanringTime = 3.0f;

    public void Awake()
    {
        playerField = FindObjectOfType<ShieldField>();
		flashMode = FindObjectOfType<FlashMode> ();
        ActivateShield.appearCount = 0;
	}

    public override void action(Bonusator.Bonus info, bool consume = true)
    {
        this.info = info;
        if(this.playerField != null)
        {
            // The bonus limit overwrites the inspector value and serves as the shield's duration.
            lives = info.bonus.GetLimit();
            playerField.Enable(true, 1);
            // The disable call runs wanringTime before the limit, measured in game time; with a
            // limit of 10 and a warning of 3 it runs after 7.
            Invoker.InvokeDelayed(new Invokable(() => playerField.DisableWithWarning(wanringTime, -1)), lives - wanringTime, TimeType.GameTime);
        }
        // The count rises even when no ShieldField was found.
        ActivateShield.appearCount++;
        if (consume)
            this.consume(1);
    }

    public override bool CanBeSpawned()
    {
		return playerField != null && !playerField.isShieldActive && (flashMode == null || !flashMode.isActive) &&
			!Bonusator.BonusSpawner.Instance.IsSpawned<ActivateFlash>() && !Bonusator.BonusSpawner.Instance.IsSpawned<ActivateShield>();
	}
} 

public class ActivateFlash : Bonusator.BonusHandler
{
    public static int appearCount = 0;
    private ShieldField playerField;
    private FlashMode flashMode;
    public int lives = 1;

    public void Awake()
    {
        playerField = FindObjectOfType<ShieldField>();
        flashMode = FindObjectOfType<FlashMode>();
        ActivateFlash.appearCount = 0;
    }

    public override void action(Bonusator.Bonus info, bool consume = true)
    {
        this.info = info;
        if (this.flashMode != null)
        {
            this.flashMode.shieldStrength = 1;
            this.flashMode.bonusDuration = info.bonus.GetLimit();
            this.flashMode.Enable();
        }
        ActivateFlash.appearCount++;
        if (consume)
            this.consume(1);
    }

    public override bool CanBeSpawned()
    {
        // With 2 shield activations, 3 flashes still allow a spawn (4 > 3) but 4 do not; with no
        // shield activations the flash never spawns.
        return flashMode != null && !flashMode.isActive && !(playerField != null && playerField.isShieldActive) && !Bonusator.BonusSpawner.Instance.IsSpawned<ActivateFlash>() && !Bonusator.BonusSpawner.Instance.IsSpawned<ActivateShield>() && ActivateShield.appearCount * 2 > ActivateFlash.appearCount;
    }
}

/*
 * Asks the ChallengeManager for a new challenge and spends one bonus only if a manager exists. It
 * can spawn only while no challenge is held.
 */
using Beldera.Challenges;
using UnityEngine;

public class GetChallenge : Bonusator.BonusHandler
{
    private ChallengeManager manager;

    public void OnEnable()
    {
        manager = ChallengeManager.instance;
    }

    public override void action(Bonusator.Bonus info, bool consume = true)
    {
        this.info = info;
        manager = ChallengeManager.instance;

        // Returns without consuming when no manager is present.
        if (manager == null)
            return;

        manager.RenewChallenge();
        if (consume)
            this.consume(1);
    }

    public override bool CanBeSpawned()
    {
        return ChallengeManager.instance.State != ChallengeManager.ChallengeState.HaveChallenge;
    }
}

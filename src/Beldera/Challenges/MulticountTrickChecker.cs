/*
 * Completes a MulticountTrickChallegne when a ScoreAdded event carries the expected "Nx trick"
 * name. Check caches the target string and enables the component. OnEnable and OnDisable tie the
 * ScoreAdded subscription to the enabled state. A matching score confirms the challenge, clears
 * the references and disables the component.
 */
using UnityEngine;

namespace Beldera.Challenges
{
public class MulticountTrickChecker : ChallengeChecker
{
    private MotionControl mc;
    private MulticountTrickChallegne challenge;
    private UIChallengeVisualiser visualiser;
    private Challenge currentChallenge;
    public string trickName;
    

    public void OnEnable()
    {
        Singleton<LevelOperations, DestroyOnLoad>.Instance.subscribe<ScoreAdded>(AddTrick);
    }
    public void OnDisable()
    {
        LevelOperations.Unsubscribe<ScoreAdded>(AddTrick);
    }

    public override void Check(Challenge chal)
    {
        currentChallenge = chal;
        challenge = chal.Type as MulticountTrickChallegne;
        if (challenge == null)
        {
            enabled = false;
            return;
        }
        if (mc == null) mc = Singleton<Level, DestroyOnLoad>.Instance.Mc;
        visualiser = Singleton<UIChallengeVisualiser>.Instance;
        if (mc == null)
        {
            Debug.LogError("Missing motion control on player object.");
            return;
        }

        enabled = true;
        trickName = challenge.GetCheckName();

    }

    void AddTrick(ScoreAdded score)
    {
        if (!enabled) return;

        // Only the text before the first 'x' is parsed as a number, and names without a leading
        // number are ignored. If the number exceeds the required count, the expected name is
        // rebuilt with it. For example, with 4 required, a score of "6x ..." is compared against
        // "6x " plus the trick.
        string[] spliter = score.name.Split(new char[] { 'x' });
        int number;
        if (int.TryParse(spliter[0], out number))
        {
            string targetName = number > challenge.GetCheckCount() ? challenge.GetCheckName(number) : trickName;
            if (score.name.Equals(targetName))
            {
                ChallengeManager.instance.ConfirmChallenge(currentChallenge);
                currentChallenge = null;
                challenge = null;
                enabled = false;

            }
        }
        
    }

    /// <summary>
    /// Turns the component off once challenge is null, for example after Check received a different
    /// challenge type.
    /// </summary>
    public void Update()
    {
        if(challenge == null)
        {
            enabled = false;
            return;
        }
    }
}
}

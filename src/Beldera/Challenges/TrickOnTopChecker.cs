/*
 * Counts starts of a specific trick made from the top of the predicted terrain, and confirms the
 * challenge after userData plus one of them. Check finds the trick's animator state hash. When a
 * PlayerStateChange with that hash arrives, the checker arms a trick and records whether it began
 * at the top. The next state change counts the armed trick if it did. Update feeds the progress
 * bar and completes the challenge.
 */
using UnityEngine;
using Beldera.JSONBase;

namespace Beldera.Challenges
{
public class TrickOnTopChecker : ChallengeChecker
{
    private MotionControl mc;
    private TrickOnTopChallegne challenge;
    private UIChallengeVisualiser visualiser;
    private Challenge currentChallenge;
    private int count;
    public float targetCount;
    public string trickName;
    public int trickHash;
    private bool trickStarted;
    private bool trickStartedFromTop;
    private int lastHash;
    private int lastLastHash;
    

    public void OnEnable()
    {
        Singleton<LevelOperations, DestroyOnLoad>.Instance.subscribe<PlayerStateChange>(CheckState);
        trickStarted = false;
    }

    public void OnDisable()
    {
        LevelOperations.Unsubscribe<PlayerStateChange>(CheckState);
    }

    public override void Check(Challenge chal)
    {
        currentChallenge = chal;
        challenge = chal.Type as TrickOnTopChallegne;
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
        count = 0;
        enabled = true;
        // This matches TrickOnTopChallegne.GetName, so userData 2 requires three tricks.
        targetCount = chal.userData + 1;
        trickName = challenge.trickName;
        Database<TrickInfo> db = JSONBaseManager.getDatabase<TrickInfo>();
        foreach (var item in db.data)
        {
            if (item.Value.name.Equals(trickName))
            {
                trickHash = Animator.StringToHash(item.Value.stateName);
                break;
            }
        }
    }

    void CheckState(PlayerStateChange state)
    {
        if (!enabled) return;
        if (trickStarted)
        {
            // The next state change closes the armed trick regardless of its hash. The top flag
            // was fixed when the trick began.
            trickStarted = false;
            if (trickStartedFromTop)
            {
                count++;
            }
            return;
        }
        else
        {
            if (state.hash == trickHash)
            {
                // The trick counts as started from the top when no predicted terrain entry is
                // higher than the one at the corrected step. The whole array is scanned. With
                // heights [2,5,3], step 1 passes and step 0 fails.
                int[] presTerrain = mc.terrain.predictedTerrain;
                int firstTerrain = presTerrain[mc.stepCorrected];
                trickStartedFromTop = true;
                for(int i = 0; i < presTerrain.Length; i++)
                {
                    if(presTerrain[i] > firstTerrain)
                    {
                        trickStartedFromTop = false;
                        break;
                    }
                }
                trickStarted = true;
            }
        }
        lastLastHash = lastHash;
        lastHash = state.hash;
    }

    public void Update()
    {
        if (challenge == null)
        {
            enabled = false;
            return;
        }
        // Float division gives fractional progress, for example 1 of 3 is about 0.33.
        visualiser.ChangeProgress(count * 1f / targetCount);
        if (count >= targetCount)
        {
            ChallengeManager.instance.ConfirmChallenge(currentChallenge);
            currentChallenge = null;
            challenge = null;
            enabled = false;
            count = 0;
        }
    }
}
}

/*
 * Counts a trick that ends while a near miss is under way, and confirms the challenge when the
 * count reaches targetCount, which Check sets to one. Check resolves the trick's animator state
 * hash from the TrickInfo database. PlayerStateChange events arm the checker when that state is
 * entered. On the next state change, the checker records whether NearMiss reports a miss in
 * progress. A later NearMissEnd after such a recorded trick increments the count. Both MissEnd and
 * Update can confirm the challenge.
 */
using UnityEngine;
using Beldera.JSONBase;

namespace Beldera.Challenges
{
public class NearTrickChecker : ChallengeChecker
{
    private MotionControl mc;
    private NearTrickChallenge challenge;
    private UIChallengeVisualiser visualiser;
    private Challenge currentChallenge;
    private NearMiss nearMiss;
    private int count;
    public float targetCount;
    public string trickName;
    public int trickHash;
    private bool trickStarted;
    private bool trickEnd;
    private bool inNearMiss;
    private int lastHash;
    private int lastLastHash;
    

    public void OnEnable()
    {
        Singleton<LevelOperations, DestroyOnLoad>.Instance.subscribe<PlayerStateChange>(CheckState);
        Singleton<LevelOperations, DestroyOnLoad>.Instance.subscribe<NearMissStart>(MissStart);
        Singleton<LevelOperations, DestroyOnLoad>.Instance.subscribe<NearMissEnd>(MissEnd);
        // Resetting on every enable keeps a trick seen before this challenge from counting.
        trickStarted = false;
        trickEnd = false;
    }

    void MissStart(NearMissStart e)
    {
        inNearMiss = true;
    }

    void MissEnd(NearMissEnd e)
    {
        // Counts only if the trick ended during a miss and a NearMissStart was seen. inNearMiss is
        // cleared on every NearMissEnd either way.
        if (trickEnd && inNearMiss)
        {
            count++;
            if (count >= targetCount)
            {
                ChallengeManager.instance.ConfirmChallenge(currentChallenge);
                currentChallenge = null;
                challenge = null;
                enabled = false;
                count = 0;
            }
            trickEnd = false;
        }
        inNearMiss = false;
    }

    public void OnDisable()
    {
        LevelOperations.Unsubscribe<PlayerStateChange>(CheckState);
        LevelOperations.Unsubscribe<NearMissStart>(MissStart);
        LevelOperations.Unsubscribe<NearMissEnd>(MissEnd);
    }

    public override void Check(Challenge chal)
    {
        currentChallenge = chal;
        challenge = chal.Type as NearTrickChallenge;
        if (mc == null) mc = Singleton<Level, DestroyOnLoad>.Instance.Mc;
        // The NearMiss lookup runs only while no reference is cached.
        if(nearMiss == null) nearMiss = GameObject.FindObjectOfType<NearMiss>();
        if (challenge == null)
        {
            enabled = false;
            return;
        }
        visualiser = Singleton<UIChallengeVisualiser>.Instance;
        if (mc == null)
        {
            Debug.LogError("Missing motion control on player object.");
            return;
        }
        count = 0;
        enabled = true;
        targetCount = 1;
        trickName = challenge.trickName;
        Database<TrickInfo> db = JSONBaseManager.getDatabase<TrickInfo>();
        // The first TrickInfo with a matching name supplies the hash. If none matches, trickHash
        // keeps whatever value it had.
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
        // This works in two phases. A change into the trick's hash arms trickStarted. The very
        // next change, whatever its hash, closes the trick and notes whether a miss is under way
        // at that moment.
        if (trickStarted)
        {
            trickStarted = false;
            if (nearMiss.IsMissing())
            {
                trickEnd = true;
            }
            return;
        }
        else
        {
            if (state.hash == trickHash)
            {
                trickEnd = false;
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
        // Multiplying by 1f forces float division, so 1 of 1 gives 1 rather than integer rounding.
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

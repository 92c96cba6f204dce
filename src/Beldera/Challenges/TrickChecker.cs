/*
 * Counts TrickDone events for the trick the TrickChallegne selects, and confirms the challenge
 * when the count reaches its GetCount. The subscription lives between OnEnable and OnDisable.
 * Check sets the target, resets the count and enables the component. Update reports progress and
 * finishes the challenge.
 */
using UnityEngine;

namespace Beldera.Challenges
{
public class TrickChecker : ChallengeChecker
{
    private MotionControl mc;
    private TrickChallegne challenge;
    private UIChallengeVisualiser visualiser;
    private Challenge currentChallenge;
    private int count;
    public float targetCount;
    public string trickName;
    public float minTime = 0.4f;
    private float lastIncreased;

    public void OnEnable()
    {
        Singleton<LevelOperations, DestroyOnLoad>.Instance.subscribe<TrickDone>(AddTrick);
    }
    public void OnDisable()
    {
        LevelOperations.Unsubscribe<TrickDone>(AddTrick);
    }

    public override void Check(Challenge chal)
    {
        currentChallenge = chal;
        challenge = chal.Type as TrickChallegne;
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
        targetCount = challenge.GetCount();
        // GetSpecial may pick the trick at this moment and store it in ChallengeManager for later
        // calls.
        trickName = challenge.GetSpecial();

    }

    void AddTrick(TrickDone trick)
    {
        if (!enabled) return;
        // This is a debounce: a matching trick counts only if more than minTime seconds have
        // passed since the last counted one. With 0.4, a repeat 0.3 seconds later is dropped.
        // Check does not reset lastIncreased.
        if(lastIncreased + minTime < Time.timeSinceLevelLoad && trick.trick.name.Equals(trickName))
        {
            count++;
            lastIncreased = Time.timeSinceLevelLoad;
        }
    }

    public void Update()
    {
        if(challenge == null)
        {
            enabled = false;
            return;
        }
        // Float division gives fractional progress, for example 2 of 3 is about 0.67.
        visualiser.ChangeProgress(count * 1f / targetCount);
        if(count >= targetCount)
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

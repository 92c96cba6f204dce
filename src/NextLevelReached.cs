/*
 * Plays a floor-reached animation for each TerrainFloorCompleted event, at most once per
 * minTimeBetween seconds. Events that come too soon are queued. Each one schedules a delayed
 * animateWaiting, which plays one queued event. Every play raises the object by one block height.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NextLevelReached : MonoBehaviour
{
    private TrickManager manager;

    public float minTimeBetween = 1f;
    private GuiUpdatableText text;
    private float lastInvoked;
    private Queue<TerrainFloorCompleted> waiting = new Queue<TerrainFloorCompleted>();
    public Transform root;
    public string sound;
    private Animation anim;
    public float offset = 1;
    private int heightCounter = 0;
    void Start()
    {
        manager = Level.Instance.player.GetComponent<TrickManager>();
        LevelOperations.Instance.subscribe<TerrainFloorCompleted>(animate);
        text = GuiUpdatableText.getById("universal");
        anim = GetComponent<Animation>();
        transform.SetParent(root);
    }
    void animateWaiting()
    {
        if (waiting.Count > 0)
        {
            animate(waiting.Dequeue());
        }
    }
    void animate(TerrainFloorCompleted data)
    {
        if (lastInvoked + minTimeBetween > Time.timeSinceLevelLoad)
        {
            waiting.Enqueue(data);
            // The delay is the time left in the gap plus 0.01 s. With a 1 s gap, a last play at
            // 5.0 and an event at 5.3, the wait is 0.71 s.
            Invoke("animateWaiting", (minTimeBetween - (Time.timeSinceLevelLoad - lastInvoked)) + 0.01f);
            return;
        }
        // The height is (plays so far + offset) block heights, so each play sits one block above
        // the last.
        transform.localPosition = new Vector3(transform.localPosition.x, (heightCounter + offset) * Level.Instance.blockHeight, transform.localPosition.z);
        // Rewinds the clip so Play restarts it from the beginning.
        anim[anim.clip.name].normalizedTime = 0f;
        if (!string.IsNullOrEmpty(sound))
        {
            SoundEffectPlayer.Instance.play(sound);
        }
        anim.Play();
        lastInvoked = Time.timeSinceLevelLoad;
        heightCounter++;
    }
}

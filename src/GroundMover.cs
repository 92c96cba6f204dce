/*
 * On each MoveTerrainUp event, moves this object's y toward minus fakeFloorCount block heights at
 * a fixed step sixty times a second, shifting the final line down by the same step each tick. It
 * also schedules a line insertion and realigns the lines once the target is reached.
 */
using UnityEngine;

public class GroundMover : MonoBehaviour
{
    private Transform tr;
    private float target;
    private float step;
    private int insertLine;


    void Start()
    {
        LevelOperations.Instance.subscribe<MoveTerrainUp>(new System.Action(moveGround));
    }  

    void moveGround()
    {
        tr = transform;
        target = -Level.Instance.terrain.fakeFloorCount * Level.Instance.blockHeight;
        // Cancelling first keeps a repeated event from stacking two repeating animations.
        CancelInvoke("animated");
        // Speed is per second and ticks run at 60 per second: a speed of 3 gives 0.05 per tick.
        step = Level.Instance.terrain.moveTerrainUpSpeed / 60;
        insertLine = PartToLineConvertor.Instance.maxCompleteLine;
        // The delay is one over speed, so a speed of 2 inserts the line after 0.5 seconds.
        LineAdder.Instance.addLineDelayled(insertLine + Level.Instance.terrain.fakeFloorCount, 1f / Level.Instance.terrain.moveTerrainUpSpeed);
        InvokeRepeating("animated", 1f / 60, 1f / 60);
    }

    void animated()
    {
        tr.position = new Vector3(tr.position.x, Mathf.MoveTowards(tr.position.y, target, step), tr.position.z);
        PartToLineConvertor.Instance.moveFinalLineDown(step, insertLine);        
        // MoveTowards lands exactly on the target, so this ends the loop on the final tick.
        if (Mathf.Approximately(tr.position.y, target))
        {
            PartToLineConvertor.Instance.alignLines();
            CancelInvoke("animated");
        }
    }
}

/*
 * While its state updates, checks whether a part is falling in the step ahead and compares the
 * average height of two hand points, lowered by their distance to that step, with the part's
 * near-edge top and its base. When the edge top lies within a band below the hands, it sets
 * universal1; when the hands lie between base and edge top, it sets universal2. After either
 * trigger it waits two seconds before checking again.
 */
using UnityEngine;

public class StopByFalling : StateMachineBehaviour
{
    MotionControl mc;
    TerrainGenerator terrain;
    PredictionCircleTerrainScanner ts;
    PointCollisionController controller;
    PointCollisionController.Point[] hands;        
    bool inited;
    float lastCall;

    public float maxHandOverToCorner = 1;
    public float minHandOverToCorner;
    public float distanceMultiplicator = 1;
	int parameter = Animator.StringToHash("drawingGesture");
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(!inited)
        {
            mc = animator.GetComponent<MotionControl>();
            terrain = Level.Instance.terrain;
            ts = mc.terrain;
            controller = mc.controller;
            // Takes the first two parts flagged as hands; if there are fewer, the remaining
            // entries stay null.
            hands = new PointCollisionController.Point[2];
            int hand = 0;
            for (int i = 0; i < controller.parts.Length; i++)
            {
                if (controller.parts[i].hand)
                {
                    hands[hand] = controller.parts[i];
                    hand++;
                }
                if (hand == 2)
                    break;
            }
            inited = true;
        }
    }
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // lastCall starts at 0, so the first check runs once level time passes 2 s; the wait
        // restarts only when a trigger fires.
        if(lastCall + 2 < Time.timeSinceLevelLoad)
        {
            int step = CollisionResolver.normalizeStep(mc.stepCorrected + (int)mc.direction);
            PartHandler handler = terrain.activeColumns.activeFallings[step].Peek();
            if (handler != null)
            {
                // Angular gap from the first hand to the step, converted to a length and scaled
                // below by distanceMultiplicator.
                float distance = CollisionResolver.angleToLength * Mathf.DeltaAngle(hands[0].lastData.posAngle, CollisionResolver.getPositionAngle(step));
                float handPosition = (hands[0].point.position.y + hands[1].point.position.y) / 2 - distance* distanceMultiplicator;
                // The near edge is the first profile height when facing left, otherwise the last,
                // lifted by the part's y.
                float handPositionBack = mc.direction == MotionControl.Direction.Left ? handler.part.heights[handler.rotation][0] + handler.transform.position.y : handler.part.heights[handler.rotation][handler.part.heights[handler.rotation].Length-1] + handler.transform.position.y;
				float stepPositionBack = handler.transform.position.y;
				Debug.DrawLine(new Vector3(hands[0].point.position.x, handPosition, hands[0].point.position.z), new Vector3(hands[0].point.position.x, handPositionBack, hands[0].point.position.z), Color.red);
				// The edge top must lie between maxHandOverToCorner and minHandOverToCorner below
				// the hands: hands at 3 with max 1 and min 0 fire for edges between 2 and 3.
				if (handPosition - maxHandOverToCorner < handPositionBack && handPosition - minHandOverToCorner > handPositionBack)
                {
                    mc.mp.SetTrigger(mc.mp.universal1);
                    lastCall = Time.timeSinceLevelLoad;
                }
                else if(stepPositionBack < handPosition && handPosition < handPositionBack)
				{
					mc.mp.SetTrigger(mc.mp.universal2);
					lastCall = Time.timeSinceLevelLoad;
				}
            }
        }
    }
}

/*
 * Each frame, scans the whole ring of terrain steps from the player in the facing direction,
 * builds a predicted height per step and sends the results to the animator. Heights come from
 * TerrainGenerator's prediction, with a time offset that grows with distance and with height
 * jumps. When prediction is off or the player is slow, the static terrain is used instead. From
 * these heights it derives the distances to the next obstacle, the next high obstacle, the raised
 * terrain behind, the next edge and the nearest active tile, and it fires PlayerPosChanged,
 * PlayerHeightChanged and TerrainChanged on changes. A copy of the previous frame's prediction is
 * kept for PlayerStartTransition and drawn as gizmos.
 */
using UnityEngine;
using Beldera;
using AdvancedInspector;

public class PredictionCircleTerrainScanner : CircleTerrainScanner
{
    [ReadOnly]
    [Expandable(false)]
    public TerrainGenerator terrainGenerator;
    [ReadOnly]
    public float stepPosition;
/// <summary>
/// Indexed by distance i from the player along the facing direction; holds heights relative to
/// playerFloor.
/// </summary>
public	int[] localPredictedTerrain;
    /// <summary>
    /// Indexed by absolute step; holds absolute predicted heights.
    /// </summary>
    public int[] predictedTerrain;
    [HideInInspector]
    public int[] predictedTerrainOnStateStart;
    [HideInInspector]
    public int[] lastFramePredictedTerrain;
    public int cachedOnStateHash;
    public float distanceToActive;
    float currentPenalisation;
    /// <summary>
    /// Each unit of height difference between neighbouring steps adds this much to the look-ahead
    /// offset of all later steps.
    /// </summary>
    public float edgeTimePenalisation= 0.25f;
    public bool prediction = true;
    int lastHeight;
	[SerializeField]
    Level level;
    int startEdgeReference;
    int lastPlayerFloor;
    int updatedAtFrame;
    /// <summary>
    /// All arrays are sized to Level.Instance.circleSteps, so the Level must exist before this
    /// component is enabled.
    /// </summary>
    new void OnEnable()
    {
        base.OnEnable();
        terrainGenerator = FindObjectOfType<TerrainGenerator>();
        localPredictedTerrain = new int[Level.Instance.circleSteps];
        predictedTerrain = new int[Level.Instance.circleSteps];
        predictedTerrainOnStateStart = new int[Level.Instance.circleSteps];
        lastFramePredictedTerrain = new int[Level.Instance.circleSteps];
		level = Level.Instance;
    }

	private void Start()
	{
		LevelOperations.Instance.subscribe<PlayerStartTransition>(updateEntryTerrain, gameObject);
	}    

	/// <summary>
	/// Snapshots the previous frame's prediction and records the frame, so that the gizmos show the
	/// whole snapshot for three frames.
	/// </summary>
	public void updateEntryTerrain(PlayerStartTransition data)
	{
		for (int i = 0; i < predictedTerrain.Length; i++)
		{
			predictedTerrainOnStateStart[i] = lastFramePredictedTerrain[i];
		}
		updatedAtFrame = Time.frameCount;
		cachedOnStateHash = data.hash;
	}


    /// <summary>
    /// Samples the fall distance (height above the tile's destination) at the player's step and at
    /// the six next steps, using 10 where no tile is found. Returns false when the own step is
    /// above 8 and any of the next five is lower, or when step 1, 2 or 4 is under 2 or step 3 is
    /// under 2.5. Example: all distances 9 returns true.
    /// </summary>
    bool toRollOrNotToRool()
    {
		if (mc == null)
			return true;
		if (terrainGenerator.activeColumns.activeFallings == null)
			return true;
		
		float[] distanes = new float[7];
		for (int j = 0; j < 7; j++)
		{
			PartHandler handler = terrainGenerator.activeColumns.activeFallings[CollisionResolver.normalizeStep(playerPos + j * (int)mc.direction)].Peek();
			if (handler == null)
				distanes [j] = 10;
			else
				distanes [j] = handler.transform.position.y - handler.destinationY;
		}
		if (distanes [0] > 8) {			
			if (distanes [1] < distanes [0] || distanes [2] < distanes [0] || distanes [3] < distanes [0]
				|| distanes [4] < distanes [0] || distanes [5] < distanes [0]) {
				return false;
			}
		}
		if (distanes [1] < 2 || distanes [2] < 2 || distanes [3] < 2.5 || distanes [4] < 2)
			return false;
		return true;
    }
    int playerFloor;
    void Update()
    {
        // The previous frame's prediction is saved before this frame overwrites predictedTerrain.
        currentPenalisation = 0;
        for (int i = 0; i < predictedTerrain.Length; i++)
        {
            lastFramePredictedTerrain[i] = predictedTerrain[i];
        }
        int savedPlayerPos = playerPos;
        playerPos = mc.stepCorrected;
        int formeFloor = playerFloor;
		playerFloor = mc.floor;
        stepPosition = mc.stepPosition;

        // A change of step or floor publishes PlayerPosChanged and recomputes betterRoll.
        if (playerPos != savedPlayerPos || playerFloor != formeFloor)
        {
            LevelOperations.Instance.call<PlayerPosChanged>(PlayerPosChanged.Default, gameObject);
            mc.mp.SetBool(mc.mp.betterRoll, toRollOrNotToRool());
        }

        // Full ring length stands for no obstacle found; the loop only ever lowers these values.
        distance = level.circleSteps;
        distanceToActive = distance;
        distanceHigh = distance;
        distanceBack = 0;
        int dir = (int)mc.direction;

        if (playerFloor != lastPlayerFloor)
        {
			LevelOperations.Instance.call(new PlayerHeightChanged(playerFloor));
        }
        lastPlayerFloor = playerFloor;
        forwardEdge = false;
        int v = 0;

        // Default edge is the rest of the current step, e.g. stepPosition 0.3 gives 0.7.
        distanceEdge = 1f - stepPosition;
        bool changed = false;
        lastHeight = terrainGenerator.getPredictedHeight(playerPos, 0, playerPos);
        
        // Speed is 4 times animatorSpeed while running and 0 otherwise, which sends the loop to
        // stayTerrain.
        float realSpeed = (mc.isRunning? 4:0) * mc.animatorSpeed;
        terrainGenerator.getPredictedHeight(CollisionResolver.normalizeStep(playerPos - dir), 1f/realSpeed, playerPos);
        for (int i = 0; i < level.circleSteps; i++)
        {
            // Example with 40 steps, player at step 2, dir -1 and i 5: j is -3, which wraps to 37.
            int j = playerPos + i * dir;
			if (j < 0) {
				j+= level.circleSteps;
			}
			j = CaMath.mod (j,level.circleSteps);
            if (prediction && TimeScaler.Instance.terrainTimeScale> 0.01 && realSpeed > 1)
            {

				
                // The offset is the time to reach j at realSpeed plus the penalty built up so far.
                // With edgeTimePenalisation 0.25, a jump from height 2 to 4 adds 0.5 for all later
                // steps.
                float speedPenalisation = currentPenalisation + Mathf.Max (0, CollisionResolver.DeltaStep (playerPos, j) / realSpeed );
                v = terrainGenerator.getPredictedHeight(j, speedPenalisation, playerPos);
				currentPenalisation += Mathf.Abs(v - lastHeight) * edgeTimePenalisation;
				lastHeight = v;


            }
            else
            {
                v = terrainGenerator.stayTerrain[j];
            }

            int height = v - playerFloor;
            PartHandler sample = terrainGenerator.activeColumns.activeFallings[j].Peek();
            // The first step ahead (not the player's own) that is raised or holds falling terrain
            // at floor+0.5 sets distance. Example: i 3 with stepPosition 0.4 gives 2.6.
            if (i < distance && i !=0)
            {
                if ( height > 0 || mc.col.isInFallingTerrain(j, playerFloor + .5f))
                {
                    distance = i - stepPosition;
                }
            }
            if (i < distanceHigh && i != 0)
            {
                if (height>1 || mc.col.isInFallingTerrain(j, playerFloor + 1.2f))
                {
                    distanceHigh = i - stepPosition;
                }
            }
            // Distance back to a raised step, measured the other way round the ring: 40 steps, i
            // 38 and stepPosition 0.4 give 1.4.
            if (height > 0 && i-1>distanceBack)
            {
				distanceBack = level.circleSteps - i-1 + stepPosition;
            }
            
            // Checked only while the step is still nearer than the current distance or
            // distanceToActive. top and bottom come from the tile's per-step profile for its
            // rotation.
            if (sample != null && (i < distanceToActive || i < distance))
            {
                
				int step = CollisionResolver.normalizeStep(j - sample.position);
				float top = sample.part.heights[sample.rotation][step] + sample.transform.position.y;
				float bottom = sample.part.shapes[sample.rotation][step] + sample.transform.position.y;
                // Active tile spanning the body: its top is above the feet and its bottom below
                // the head.
                if (mc.reference.position.y < top)
                {
                    if (mc.head.position.y > bottom)
                    {
                        distanceToActive = i - stepPosition;
                    }
                }
            }

            // The edge runs through consecutive steps that keep step 1's relative height. Example
            // with stepPosition 0.3 and heights 0,0,0,1: i 1 gives 1.7, i 2 gives 2.7, and i 3
            // stops the run.
            if (i > 1 && height == startEdgeReference &&  distanceEdge + 1> i)
            {
                distanceEdge = i + 1 - stepPosition;
            }
            else if (i == 1 && height <= 0 && height>=startEdgeReference)
            {
                distanceEdge = i + 1 - stepPosition;
            }

            if (i <= 1)
            {
                startEdgeReference = height;
            }

            // Only relative heights are compared, so a floor change alone with the same terrain
            // shape does not raise TerrainChanged.
            if (localPredictedTerrain[i] != height) {
				changed = true;
			}
            localPredictedTerrain[i] = height;
            predictedTerrain[j] = v;
            if (i == 1)
            {
                // Fall distance of the next step, or 50 when no tile is there.
                PartHandler p = terrainGenerator.activeColumns.activeFallings[j].Peek();
                mc.mp.SetFloat(mc.mp.fall0, p == null ? 50: p.transform.position.y - p.destinationY);
            }
            // i 0 goes to terrainPlayer, the last three steps (the ones behind the player) to
            // terrainB0..B2, and steps 1 to 5 ahead to terrain0..terrain4.
            if (i == 0)
                mc.mp.SetInteger(mc.mp.terrainPlayer, height);
            else if (i == level.circleSteps - 1)
                mc.mp.SetInteger(mc.mp.terrainB0, height);
            else if (i == level.circleSteps - 2)
                mc.mp.SetInteger(mc.mp.terrainB1, height);
            else if (i == level.circleSteps - 3)
                mc.mp.SetInteger(mc.mp.terrainB2, height);
            else if (0 < i && i <= steps)
            {
                structure[i - 1] = height;
                switch (i - 1) {
					case 0:	mc.mp.SetInteger (mc.mp.terrain0, structure [0]);	break;
					case 1:	mc.mp.SetInteger (mc.mp.terrain1, structure [1]);	break;
					case 2:	mc.mp.SetInteger (mc.mp.terrain2, structure [2]);	break;
					case 3:	mc.mp.SetInteger (mc.mp.terrain3, structure [3]);	break;
					case 4:	mc.mp.SetInteger (mc.mp.terrain4, structure [4]);	break;
				}
                    
            }
        }
		if (changed)
			LevelOperations.Instance.call<TerrainChanged>(TerrainChanged.Default);
        // Backward edge: the step behind is higher or the next one is lower. Forward edge is the
        // mirror case.
        backwardEdge = localPredictedTerrain[localPredictedTerrain.Length - 1] > localPredictedTerrain[0] || localPredictedTerrain[1] < localPredictedTerrain[0];
        forwardEdge = localPredictedTerrain[1] > localPredictedTerrain[0] || localPredictedTerrain[localPredictedTerrain.Length - 1] < localPredictedTerrain[0];
        mc.mp.SetFloat(mc.mp.distance, distance);
        mc.mp.SetFloat(mc.mp.distanceBack, distanceBack);
        mc.mp.SetFloat(mc.mp.distanceEdge, distanceEdge);
    }

    Mesh _debugMesh;
    /// <summary>
    /// Loaded on first access and then cached.
    /// </summary>
    public Mesh debugMesh
    {
        get
        {
            if (_debugMesh == null)
                _debugMesh = Parts.Instance.getPart(Parts.Instance.getFlatPart(1).id).meshes[0];
            return _debugMesh;
        }
    }
    /// <summary>
    /// Magenta cubes show the first 8 and the last 8 relative heights, since i jumps from 8 to
    /// Length-8. Yellow cubes show the snapshot within 45 degrees of the player: all of it for
    /// three frames after a transition, then only the steps that differ from the current
    /// prediction.
    /// </summary>
    void OnDrawGizmos()
    {
        if (Application.isPlaying)
        {
            if (mc == null)
                OnEnable();
            int dir = (int)mc.direction;
            for (int i = 0; i < localPredictedTerrain.Length; i++)
            {
                Gizmos.color = new Color(1, 0, 1, .2f);
				if (i == 8)
					i= localPredictedTerrain.Length-8;
				PartHandler.drawCube(playerPos + dir * i,localPredictedTerrain[i] - 1  + playerFloor );
            }

            for (int i = 0; i < predictedTerrainOnStateStart.Length; i++)
            {
                Gizmos.color = new Color(1, 1, 0, .2f);
                if (Mathf.Abs(Mathf.DeltaAngle(i * 360 / level.circleSteps, playerPos * 360/level.circleSteps)) < 45)
                {
                  
                        if (updatedAtFrame + 3 > Time.frameCount)
                        {
						PartHandler.drawCube(i,predictedTerrainOnStateStart[i] - 1 + .05f);
                        }
                        else if (predictedTerrainOnStateStart[i] != predictedTerrain[i])
                        {
						PartHandler.drawCube(i,predictedTerrainOnStateStart[i] - 1 + .05f);
                        }
                }
            }
        }
    }
}

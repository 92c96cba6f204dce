using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns the pieces (through its strategy, or at random near the runner when it has none) and keeps the
/// terrain: terrain holds the column heights once every falling piece has landed, stayTerrain the heights
/// of the landed ones. Heights are in rows of Level.blockHeight; complete rows count as floors.
/// </summary>
public class TerrainGenerator : MonoBehaviour
{
    public int[] terrain;
    public int[] stayTerrain;
    public int maxHeight;
    /// <summary>
    /// Rows complete all around the ring.
    /// </summary>
    public int maxFloorPhysic;
    /// <summary>
    /// Complete rows added under the tower by moveTerrainUp; they count as floors but take no room.
    /// </summary>
    public int fakeFloorCount;
    public float moveTerrainUpSpeed = 2;
    public ActiveColumns activeColumns;
    public List<PartHandler> handlers = new List<PartHandler>();
    public bool generate = true;
    public bool upside;
    public GeneratorStrategy strategy;
    /// <summary>
    /// Rows above the runner or the landing row, whichever is higher, at which pieces appear.
    /// </summary>
    public float spawnHeight = 12;
    /// <summary>
    /// Random pieces land from 2 to 2 + spawnRange columns ahead of the runner.
    /// </summary>
    public int spawnRange = 8;

    Level level;
    float spawnTimer;
    int spawnCount;

    void Awake()
    {
        level = Level.Instance;
        activeColumns = ActiveColumns.getInstance();
        resetTerrain();
    }

    void Update()
    {
        if (!generate)
            return;
        if (strategy != null)
            strategy.StrategyUpdate();
        spawnTimer += Time.deltaTime * TimeScaler.Instance.terrainTimeScale;
        if (spawnTimer >= level.spawnSpeed)
        {
            spawnTimer = 0;
            if (strategy != null)
                strategy.newPart();
            else
                randomPart();
        }
    }

    public void setStrategy(GeneratorStrategy strategy)
    {
        this.strategy = strategy;
    }

    /// <summary>
    /// Every flatFrequency-th piece is a flat one. A place is taken ahead of the runner where no piece falls and
    /// the piece leaves no step higher than maxComplexity to its neighbours.
    /// </summary>
    void randomPart()
    {
        Part part;
        int rotation;
        spawnCount++;
        if (level.flatFrequency > 0 && spawnCount % level.flatFrequency == 0)
        {
            FlatPart flat = Parts.Instance.getFlatPart(Random.Range(0, 100));
            part = Parts.Instance.getPart(flat.id);
            rotation = (int)flat.getRotation();
        }
        else
        {
            List<int> ids = Parts.Instance.ids;
            part = Parts.Instance.getPart(ids[Random.Range(0, ids.Count)]);
            rotation = Random.Range(0, 4);
        }
        int width = part.heights[rotation].Length;
        MotionControl mc = level.Mc;
        for (int i = 0; i < 10; i++)
        {
            int ahead = Random.Range(2, spawnRange + 2);
            int position = CollisionResolver.normalizeStep(mc.direction == MotionControl.Direction.Right ? mc.stepCorrected + ahead : mc.stepCorrected - ahead - width + 1);
            if (activeColumns.canPlace(position, width) && complexity(part, rotation, position) <= level.maxComplexity)
            {
                generatePart(part, rotation, position);
                return;
            }
        }
    }

    int complexity(Part part, int rotation, int position)
    {
        int row;
        int[] after = landing(part, rotation, position, terrain, out row);
        int width = part.heights[rotation].Length;
        int left = CollisionResolver.normalizeStep(position - 1);
        int right = CollisionResolver.normalizeStep(position + width);
        return Mathf.Max(Mathf.Abs(after[position] - terrain[left]), Mathf.Abs(after[CollisionResolver.normalizeStep(position + width - 1)] - terrain[right]));
    }

    /// <summary>
    /// The ground once the piece has landed on it, and the row of the piece's bottom.
    /// </summary>
    static int[] landing(Part part, int rotation, int position, int[] ground, out int row)
    {
        int[] lows = part.shapes[rotation];
        int[] highs = part.heights[rotation];
        row = int.MinValue;
        for (int c = 0; c < lows.Length; c++)
        {
            if (lows[c] >= 0)
                row = Mathf.Max(row, ground[CollisionResolver.normalizeStep(position + c)] - lows[c]);
        }
        int[] after = (int[])ground.Clone();
        for (int c = 0; c < highs.Length; c++)
        {
            if (highs[c] >= 0)
                after[CollisionResolver.normalizeStep(position + c)] = row + highs[c];
        }
        return after;
    }

    public PartHandler generatePart(Part part, int rotation, int position)
    {
        PartHandler handler = spawn(part, rotation, position);
        for (int c = 0; c < part.heights[rotation].Length; c++)
            WarningControl.setWarning(CollisionResolver.normalizeStep(handler.position + c));
        TerrainRecorder.addRecord(part.id, rotation, handler.position);
        LevelOperations.Instance.call(new PartSpawned(handler));
        return handler;
    }

    /// <summary>
    /// A new piece high above where it will land, its landing taken into the terrain.
    /// </summary>
    PartHandler spawn(Part part, int rotation, int position)
    {
        position = CollisionResolver.normalizeStep(position);
        int row;
        int[] after = landing(part, rotation, position, terrain, out row);
        float startY = Mathf.Max(row * level.blockHeight, level.playerTr.position.y) + spawnHeight * level.blockHeight;

        GameObject go = new GameObject("part " + part.id);
        go.transform.SetParent(transform, false);
        go.transform.position = new Vector3(0, startY, 0);
        int fallingLayer = LayerMask.NameToLayer(level.settings.fallingCubeLayerString);
        foreach (Vector2 cell in part.vectors[rotation])
        {
            GameObject block = level.cube != null ? Instantiate(level.cube) : new GameObject("block", typeof(BoxCollider));
            block.transform.SetParent(go.transform, false);
            Vector3 p = CollisionResolver.toWorldPos(CollisionResolver.getPositionAngle(position + (int)cell.x), 0);
            block.transform.localPosition = new Vector3(p.x, (cell.y + 0.5f) * level.blockHeight, p.z);
            if (fallingLayer >= 0)
                foreach (Transform t in block.GetComponentsInChildren<Transform>(true))
                    t.gameObject.layer = fallingLayer;
        }
        PartHandler handler = go.AddComponent<PartHandler>();
        handler.renderer = go.AddComponent<MeshRenderer>();
        handler.part = part;
        handler.rotation = rotation;
        handler.position = position;
        handler.destinationY = row * level.blockHeight;
        handler.terrainAfter = after;
        handler.terrainGenerator = this;
        handler.fallSpeed = level.startBlockSpeed;

        int width = part.heights[rotation].Length;
        for (int c = 0; c < width; c++)
            terrain[CollisionResolver.normalizeStep(position + c)] = after[CollisionResolver.normalizeStep(position + c)];
        updateMaxHeight();
        activeColumns.add(handler, position, width);
        handlers.Add(handler);
        return handler;
    }

    void updateMaxHeight()
    {
        maxHeight = 0;
        for (int i = 0; i < terrain.Length; i++)
            maxHeight = Mathf.Max(maxHeight, terrain[i]);
    }

    /// <summary>
    /// Counts the rows complete all around and tells of each new one.
    /// </summary>
    public void updateMaxFloor()
    {
        int complete = int.MaxValue;
        for (int i = 0; i < stayTerrain.Length; i++)
            complete = Mathf.Min(complete, stayTerrain[i]);
        while (maxFloorPhysic < complete)
        {
            maxFloorPhysic++;
            LevelOperations.Instance.call(new TerrainFloorCompleted(maxFloorPhysic + fakeFloorCount, maxFloorPhysic));
        }
    }

    /// <summary>
    /// Adds a complete row under the tower: the rows already complete sink under it (GroundMover, PartToLineConvertor)
    /// and everything above keeps its place, one floor higher than before.
    /// </summary>
    public void moveTerrainUp()
    {
        fakeFloorCount++;
        LevelOperations.Instance.call(MoveTerrainUp.Default);
        LevelOperations.Instance.call(new TerrainFloorCompleted(maxFloorPhysic + fakeFloorCount, maxFloorPhysic));
    }

    /// <summary>
    /// Height the column will have in timeAhead seconds: the landed rows plus each falling piece due by then.
    /// </summary>
    public int getPredictedHeight(int step, float timeAhead, int playerPos)
    {
        step = CollisionResolver.normalizeStep(step);
        int height = stayTerrain[step];
        foreach (PartHandler handler in activeColumns.strictActiveFallings[step])
        {
            if (handler == null || handler.stay || handler.part == null)
                continue;
            float time = (handler.transform.position.y - handler.destinationY) / (handler.fallSpeed * TimeScaler.Instance.terrainTimeScale);
            if (time <= timeAhead)
                height = Mathf.Max(height, handler.terrainAfter[step]);
        }
        return height;
    }

    /// <summary>
    /// Builds both terrains again from the pieces, as they lie now; falling pieces get their landing again.
    /// </summary>
    public void ScanTerrain()
    {
        handlers.RemoveAll(h => h == null || h.part == null);
        stayTerrain = new int[level.circleSteps];
        foreach (PartHandler handler in handlers)
        {
            if (!handler.stay)
                continue;
            int row = Mathf.RoundToInt(handler.transform.position.y / level.blockHeight);
            int[] highs = handler.part.heights[handler.rotation];
            for (int c = 0; c < highs.Length; c++)
            {
                int s = CollisionResolver.normalizeStep(handler.position + c);
                stayTerrain[s] = Mathf.Max(stayTerrain[s], row + highs[c]);
            }
        }
        terrain = (int[])stayTerrain.Clone();
        foreach (PartHandler handler in handlers)
        {
            if (handler.stay)
                continue;
            int row;
            handler.terrainAfter = landing(handler.part, handler.rotation, handler.position, terrain, out row);
            handler.destinationY = row * level.blockHeight;
            terrain = (int[])handler.terrainAfter.Clone();
            if (handler.isPassed())
            {
                for (int i = 0; i < stayTerrain.Length; i++)
                    stayTerrain[i] = Mathf.Max(stayTerrain[i], handler.terrainAfter[i]);
            }
        }
        updateMaxHeight();
        LevelOperations.Instance.call(TerrainChanged.Default);
    }

    /// <summary>
    /// The landed pieces and heights, for a replay to start from.
    /// </summary>
    public TerrainState getTerrainState()
    {
        TerrainState state = new TerrainState();
        state.stayTerrain = (int[])stayTerrain.Clone();
        List<PartHandler.Record> parts = new List<PartHandler.Record>();
        foreach (PartHandler handler in handlers)
        {
            if (handler != null && handler.part != null && handler.stay)
                parts.Add(handler.getRecord());
        }
        state.parts = parts.ToArray();
        return state;
    }

    public void restoreTerrainState(TerrainState state)
    {
        resetTerrain();
        foreach (PartHandler.Record record in state.parts)
        {
            spawn(Parts.Instance.getPart(record.id), record.rotation, record.position).placeAt(record.height);
        }
        stayTerrain = (int[])state.stayTerrain.Clone();
        terrain = (int[])state.stayTerrain.Clone();
        maxFloorPhysic = 0;
        updateMaxFloor();
        updateMaxHeight();
    }

    public void resetTerrain()
    {
        foreach (PartHandler handler in handlers)
        {
            if (handler != null)
                Destroy(handler.gameObject);
        }
        handlers.Clear();
        terrain = new int[level.circleSteps];
        stayTerrain = new int[level.circleSteps];
        maxHeight = 0;
        maxFloorPhysic = 0;
        activeColumns.reset();
    }
}

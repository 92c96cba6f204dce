/*
 * Raises the terrain by calling moveTerrainUp as many times as the bonus limit allows, then spends
 * one bonus. test repeats the raise with the stored count from the inspector. generationAsync
 * fills columns level by level with flat parts instead.
 */
using AdvancedInspector;
using Bonusator;
using System.Collections;
using UnityEngine;

public class LevelsAdd : BonusHandler
{

    private GuiUpdatableText text;
    public int debugCount = 1;
    public float speed = 0.1f;

    // Use this for initialization
    public void Start()
    {
        text = GuiUpdatableText.getById("universal");
    }

    public override void action(Bonus info, bool consume)
    {
        this.info = info;
        // Overwrites the inspector value, so test then repeats the last limit used.
        debugCount = info.bonus.GetLimit();
        for(int i = 0; i < debugCount; i++)
        {
            Level.Instance.terrain.moveTerrainUp();
        }
        if (consume)
            this.consume(1);
    }

    [Inspect]
    public void test()
    {
        for (int i = 0; i < debugCount; i++)
        {
            Level.Instance.terrain.moveTerrainUp();
        }
    }

    public override bool CanBeSpawned()
    {
        return true;
    }

    private IEnumerator generationAsync()
    {
        int count = Level.Instance.terrain.terrain.Length;
        // Finds the lowest column. The number of levels is the last spawned point's height minus
        // that, so heights 3 and 7 give 4 levels.
        int startHeight = int.MaxValue;
        for (int i = 0; i < count; i++)
        {
            if(Level.Instance.terrain.terrain[i] < startHeight)
            {
                startHeight = Level.Instance.terrain.terrain[i];
            }
        }
        FlatPart flat = Parts.Instance.getFlatPart(1);
        Part part = Parts.Instance.getPart(flat.id);
        this.debugCount = BonusSpawner.Instance.getActualSpawnedHeight() - startHeight;
        for (int i = 0; i < debugCount; i++)
        {
            int start = Level.Instance.Mc.stepCorrected;
            int multiplier = (int)Level.Instance.Mc.direction;
            for (int j = 0; j < count; j++)
            {
                // Sweeps every column, starting 5 steps behind the corrected step in the movement
                // direction, and places a part on each column at the current level, waiting speed
                // seconds after each one.
                int column = CollisionResolver.normalizeStep(start + (j - 5) * multiplier);
                if(Level.Instance.terrain.terrain[column] == startHeight + i)
                {
                    Level.Instance.terrain.generatePart(part, 0, column);
                    yield return new WaitForSeconds(speed);
                }
            }
        }
    }
}

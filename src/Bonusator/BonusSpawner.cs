/*
 * Places preloaded bonus points on the circular track at intervals. Awake creates one inactive
 * point per bonus that has a spawn prefab. Once the interval has passed, the tutorial is done and
 * fewer than spawnedLimit points are active, Update asks getSpawnPosition for a step and height,
 * then asks PickRandomBonus for a point that may spawn. Points report the steps they occupy
 * through AddBonusPosition and RemoveBonusPosition, which rebuild the prohibited list that keeps
 * new points at least minDistance steps away.
 */
using System;
using System.Collections.Generic;
using AdvancedInspector;
using UnityEngine;

namespace Bonusator
{
    public class BonusSpawner : Singleton<BonusSpawner, DestroyOnLoad>
    {
        public float timeToNextSpawn;
        public float lastSpawn;
        private BonusManager manager;
        public bool spawned;
        private List<Bonus> spawnable;
        private List<AbstractBonusPoint> preloaded;
        private int lastSpawned;
        [NonSerialized]
        public AbstractBonusPoint lastSpawnedBonus;
        private TutorialManager tutorial;

        public int spawnedLimit = 2;
        public int minDistance = 5;

        [Inspect]
        private readonly List<int> activePositions = new List<int>();
        [Inspect]
        private readonly List<int> prohibitedPositions = new List<int>();
        [Inspect]
        private readonly List<AbstractBonusPoint> activeBonuses = new List<AbstractBonusPoint>();

        public void AddBonusPosition(int position, AbstractBonusPoint bonus)
        {
            this.activeBonuses.Add(bonus);
            this.activePositions.Add(position);
            this.RecalculateProhibitedPosiitons();
        }

        public void RemoveBonusPosition(int position, AbstractBonusPoint bonus)
        {
            this.activePositions.Remove(position);
            this.activeBonuses.Remove(bonus);
            this.RecalculateProhibitedPosiitons();
        }

        /// <summary>
        /// For a point at step 10 with minDistance 5, steps 5 to 15 are prohibited, wrapped by
        /// normalizeStep around the circle.
        /// </summary>
        private void RecalculateProhibitedPosiitons()
        {
            this.prohibitedPositions.Clear();
            for (int i = 0; i < this.activePositions.Count; i++)
            {
                int pos = this.activePositions[i];
                this.prohibitedPositions.Add(pos);
                for (int j = 1; j <= this.minDistance; j++)
                {
                    this.prohibitedPositions.Add(CollisionResolver.normalizeStep(pos + j));
                    this.prohibitedPositions.Add(CollisionResolver.normalizeStep(pos - j));
                }
            }
        }

        /// <summary>
        /// Returns floored height of last spawned bonus.
        /// </summary>
        public int getActualSpawnedHeight()
        {
            // Reads the point at the index chosen by the latest PickRandomBonus call.
            return Mathf.FloorToInt(this.preloaded[this.lastSpawned].transform.position.y);
        }

        // Use this for initialization
        public void Awake()
        {
            this.manager = BonusManager.Instance;
            this.tutorial = Level.Instance.GetComponent<TutorialManager>();
            this.spawnable = new List<Bonus>();
            this.preloaded = new List<AbstractBonusPoint>();
            // Only bonuses with an in-game spawn object enter spawnable and preloaded, so the two
            // lists are always the same length.
            for (int i = 0; i < this.manager.bonuses.Length; i++)
            {
                if (this.manager.bonuses[i].inGameSpawnObject != null)
                {
                    this.spawnable.Add(this.manager.bonuses[i]);
                    AbstractBonusPoint p = Instantiate(this.manager.bonuses[i].inGameSpawnObject);
                    p.gameObject.SetActive(false);
                    p.info = this.manager.bonuses[i];
                    this.preloaded.Add(p);
                }
            }
        }

        public RoundVector getSpawnPosition()
        {
            // The search starts half a circle away from the corrected step.
            int step = Level.Instance.Mc.stepCorrected + Level.Instance.circleSteps / 2;
            int snapped = CollisionResolver.normalizeStep(step);
            int iterator = 0;
            // Walks forward from that step past prohibited steps and gives up with the y = -1
            // marker once 30 attempts are used.
            while (this.prohibitedPositions.Contains(snapped))
            {
                snapped = CollisionResolver.normalizeStep(step + iterator);
                iterator++;
                if (iterator == 30)
                {
                    return new RoundVector(0, -1);
                }
            }
            int maxHeigth = 0;
            // Scans the second and third quarters of the circle ahead, in the movement direction;
            // with 40 steps, i runs from 10 to 29. The first highest free predicted column wins.
            // If none is above 0, the step from the walk is kept.
            for (int i = Level.Instance.circleSteps / 4; i < (Level.Instance.circleSteps / 4) * 3; i++)
            {
                int posStep = CollisionResolver.normalizeStep(Level.Instance.Mc.stepCorrected + i * (int)Level.Instance.Mc.direction);
                if (Level.Instance.Mc.terrain.localPredictedTerrain[i] > maxHeigth && !this.prohibitedPositions.Contains(posStep))
                {
                    maxHeigth = Level.Instance.Mc.terrain.localPredictedTerrain[i];
                    snapped = posStep;
                }
            }
            // A point is placed only where the staying terrain is at least maxHeight - 1;
            // otherwise the y = -1 marker is returned.
            if (Level.Instance.terrain.stayTerrain[snapped] < Level.Instance.terrain.maxHeight - 1)
            {
                return new RoundVector(0, -1f);
            }
            else
            {
                float height = Level.Instance.terrain.stayTerrain[snapped] + 0.5f;
                return new RoundVector(snapped, height);
            }
        }

        public bool IsSpawned<T>() where T : BonusHandler
        {
            for (int i = 0; i < this.activeBonuses.Count; i++)
            {
                // Matches on the handler type of the points now on the track, not on the prefab
                // type.
                if (this.activeBonuses[i].info.handler is T)
                {
                    return true;
                }
            }
            return false;
        }

        // Update is called once per frame
        public void Update()
        {
            if (this.lastSpawn + this.timeToNextSpawn < Time.timeSinceLevelLoad && this.tutorial.tutorialDone && this.activePositions.Count < this.spawnedLimit)
            {
                // The timer restarts before any check, so a pick that finds nothing waits a full
                // interval.
                this.lastSpawn = Time.timeSinceLevelLoad;
                if (this.spawnable.Count > 0)
                {
                    RoundVector vector = this.getSpawnPosition();
                    Vector3 position = vector.GetVector();
                    if (position.y < 0)
                    {
                        // When no position was found, the next try is moved up; with
                        // timeToNextSpawn at 10, lastSpawn becomes now - 9.5, so the spawner tries
                        // again after 0.5 seconds.
                        this.lastSpawn = Time.timeSinceLevelLoad - timeToNextSpawn + 0.5f;
                        return;
                    }
                    AbstractBonusPoint point = this.PickRandomBonus();
                    if (point != null)
                    {
                        this.lastSpawnedBonus = point;
                        point.transform.position = position;
                        point.Spawn(vector);
                        point.gameObject.SetActive(true);
                        this.spawned = true;
                    }
                }
            }
        }

        /// <summary>
        /// Fisher–Yates shuffle. Range with int bounds excludes the upper bound, so next falls in
        /// [i, Count).
        /// </summary>
        private void ShuffleBonuses()
        {
            for (int i = 0; i < this.preloaded.Count; i++)
            {
                AbstractBonusPoint current = this.preloaded[i];
                int next = UnityEngine.Random.Range(i, this.preloaded.Count);
                this.preloaded[i] = this.preloaded[next];
                this.preloaded[next] = current;
            }
        }

        public AbstractBonusPoint PickRandomBonus()
        {
            this.ShuffleBonuses();
            // Starts at a random index and moves forward cyclically until a point's CanBeSpawned
            // allows it. A full lap with no match logs a warning and returns null.
            this.lastSpawned = UnityEngine.Random.Range(0, this.spawnable.Count);
            int firstTried = this.lastSpawned;
            while (true)
            {
                AbstractBonusPoint p = this.preloaded[this.lastSpawned];
                if (p.CanBeSpawned())
                {
                    return p;
                }
                this.lastSpawned = (this.lastSpawned + 1) % this.spawnable.Count;

                if (this.lastSpawned == firstTried)
                {
                    PridaVia.CLogger.LogWarningFormat("#bonus# now bonus that can be spwaned!");
                    return null;
                }
            }
        }
    }
}

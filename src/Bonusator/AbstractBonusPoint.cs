using System;
using UnityEngine;

namespace Bonusator
{
    /// <summary>
    /// A collectible on the tower, preloaded hidden by BonusSpawner. Spawned on a column it holds that column until
    /// the runner reaches it, which runs its bonus free of stock, or until its time is up; then it hides for reuse.
    /// </summary>
    public abstract class AbstractBonusPoint : MonoBehaviour
    {
        [NonSerialized]
        public Bonus info;
        public float lifeTime = 15f;
        /// <summary>
        /// Distance from the runner's feet at which the point is picked up.
        /// </summary>
        public float pickUpDistance = 1f;
        public BonusState state;

        private int step;
        private float spawnTime;

        public void Spawn(RoundVector position)
        {
            step = position.step;
            spawnTime = Time.time;
            state = BonusState.Waiting;
            BonusSpawner.Instance.AddBonusPosition(step, this);
            AfterSpawn();
        }

        /// <summary>
        /// A point still waiting on the tower is not spawned again.
        /// </summary>
        public bool CanBeSpawned()
        {
            return (state != BonusState.Waiting || !gameObject.activeSelf) && info.handler.CanBeSpawned();
        }

        private void Update()
        {
            if (state != BonusState.Waiting)
                return;
            if (Vector3.Distance(Level.Instance.Mc.transform.position, transform.position) < pickUpDistance)
            {
                Leave(BonusState.Used);
                info.handler.action(info, false);
                AfterUsed();
                gameObject.SetActive(false);
            }
            else if (Time.time - spawnTime > lifeTime)
            {
                Leave(BonusState.Destroyed);
                AfterDestroy();
                gameObject.SetActive(false);
            }
        }

        private void Leave(BonusState end)
        {
            state = end;
            BonusSpawner.Instance.RemoveBonusPosition(step, this);
        }

        protected abstract void AfterSpawn();

        protected abstract void AfterDestroy();

        protected abstract void AfterUsed();
    }
}

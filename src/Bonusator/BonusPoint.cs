/*
 * Spawn point that reacts to its lifecycle hooks by firing the matching animator trigger.
 */
using UnityEngine;

namespace Bonusator
{
    public class BonusPoint : AbstractBonusPoint
    {

        public Animator animator;

        protected override void AfterSpawn()
        {
            animator.SetTrigger("spawn");
        }

        protected override void AfterDestroy()
        {
            animator.SetTrigger("destroy");
        }

        protected override void AfterUsed()
        {
            animator.SetTrigger("used");
        }
    }
}

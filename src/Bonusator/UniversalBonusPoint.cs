/*
 * Visual reactions of a bonus pickup to the spawn, destroy and use hooks of AbstractBonusPoint.
 * Each hook animates the transform's scale and the _ScaleX/_ScaleY floats of materialToScale
 * through the default ValAnimator, then invokes the matching UnityEvent. On use it also flies the
 * point toward the scene's UsedBonusDestination, looked up once on Start, along a raised arc.
 */
using UnityEngine;

using UnityEngine.Events;

namespace Bonusator
{
    public class UniversalBonusPoint : AbstractBonusPoint
    {
        public float scaleShowSpeed = 0.4f;

        public float toDestinationSpeed = 0.4f;

        public float jumpHeight = 1;

        public Material materialToScale;

        public UnityEvent onSpawn = new UnityEvent();
        public UnityEvent onDestroy = new UnityEvent();
        public UnityEvent onUsed = new UnityEvent();

        public float sphereSize = 1.2f;

        private Transform destination;

        public void Start()
        {
            // Takes the first UsedBonusDestination found in the scene; without one, AfterUsed
            // skips the flight.
            UsedBonusDestination ubd = FindObjectOfType<UsedBonusDestination>();

            if (ubd != null)
                destination = ubd.transform;
        }

        protected override void AfterSpawn()
        {
            // Speeds below 0.01 skip the animation and show the point at full size at once.
            if (scaleShowSpeed < 0.01f)
            {
                transform.localScale = Vector3.one;
                materialToScale.SetFloat("_ScaleX", sphereSize);
                materialToScale.SetFloat("_ScaleY", sphereSize);
            }
            else
            {
                var tr = transform;
                tr.localScale = Vector3.zero;
                // Grows from zero to full scale with ease-in, while the material floats rise in
                // step from 0 to sphereSize.
                ValueAnimator.ValAnimator.GetDefault().addAnimation(transform, (data) =>
                {
                    tr.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, data.progress);

                    materialToScale.SetFloat("_ScaleX", Mathf.Lerp(0, sphereSize, data.progress));
                    materialToScale.SetFloat("_ScaleY", Mathf.Lerp(0, sphereSize, data.progress));

                }, scaleShowSpeed, null, 0f, ValueAnimator.AnimatorCurve.EaseIn);
            }

            onSpawn.Invoke();
        }

        protected override void AfterDestroy()
        {
            var tr = transform;

            // The object is kept active on each frame of the shrink and only deactivated in the
            // completion callback.
            ValueAnimator.ValAnimator.GetDefault().addAnimation(transform, (data) =>
            {
                gameObject.SetActive(true);

                tr.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, data.progress);

                materialToScale.SetFloat("_ScaleX", Mathf.Lerp(sphereSize, 0, data.progress));
                materialToScale.SetFloat("_ScaleY", Mathf.Lerp(sphereSize, 0, data.progress));
            }, scaleShowSpeed, () => {
                gameObject.SetActive(false);
            }, 1f, ValueAnimator.AnimatorCurve.SmoothestEaseInOut);

            // onDestroy is invoked right after the animation is queued, not from its completion
            // callback.
            onDestroy.Invoke();
        }

        protected override void AfterUsed()
        {
            if (destination != null)
            {
                PridaVia.CLogger.LogFormat("#bonus# start animation to hand");

                var startPos = transform.position;
                var tr = transform;

                // Reactivated before the flight and again on each frame, so the point stays
                // visible until the completion callback hides it.
                gameObject.SetActive(true);

                ValueAnimator.ValAnimator.GetDefault().addAnimation(transform, (data) =>
                {
                    gameObject.SetActive(true);
                    // The height offset is sin(progress·π)·jumpHeight: 0 at both ends and the full
                    // jumpHeight at progress 0.5. destination.position is read on every frame.
                    tr.position = Vector3.Lerp(startPos, destination.position, data.progress) + new Vector3(0, Mathf.Sin(data.progress * Mathf.PI) * jumpHeight, 0);

                    tr.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, data.progress);

                    materialToScale.SetFloat("_ScaleX", Mathf.Lerp(sphereSize, 0, data.progress));
                    materialToScale.SetFloat("_ScaleY", Mathf.Lerp(sphereSize, 0, data.progress));
                }, toDestinationSpeed, () =>
                {
                    gameObject.SetActive(false);
                }, 1f, ValueAnimator.AnimatorCurve.SmoothestEaseInOut);
            }
            else
                PridaVia.CLogger.LogFormat("#bonus# destination not found");

            // onUsed is invoked whether or not a destination was found.
            onUsed.Invoke();
        }
    }
}

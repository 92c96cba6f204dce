/*
 * Wanders the object around its local space. On enable it picks a random local target inside the
 * box between minMovement and maxMovement, and re-picks after a random delay between the two
 * times. Each frame it moves toward the target at speed units per second.
 */
using UnityEngine;

namespace Beldera {
    public class RandomLocalMove : MonoBehaviour {

        public Vector3 minMovement;
        public Vector3 maxMovement;

        public float minTimeToChange;
        public float maxTimeToChange;

        public float speed;

        private Vector3 targetLocalPostiion;
        private Transform tr;

        public void OnEnable()
        {
            tr = transform;
            SetTarget();
        }

        public void SetTarget()
        {
            targetLocalPostiion = new Vector3(
                Random.Range(minMovement.x, maxMovement.x),
                Random.Range(minMovement.y, maxMovement.y),
                Random.Range(minMovement.z, maxMovement.z)
                );

            // CancelInvoke drops every pending Invoke on this component, so calling SetTarget by
            // hand never leaves two rescheduling timers running.
            CancelInvoke();
            Invoke("SetTarget", Random.Range(minTimeToChange, maxTimeToChange));
        }

        public void Update()
        {
            tr.localPosition = Vector3.MoveTowards(tr.localPosition, targetLocalPostiion, speed * Time.deltaTime);
        }
    }
}

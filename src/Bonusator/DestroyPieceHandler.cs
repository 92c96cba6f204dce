/*
 * Lets the player delete one placed piece by tapping it. action turns off gesture input, slows
 * time, lets the camera be dragged and starts a five-second countdown that ends in end. While the
 * handler is active, each frame casts a ray from the touch or mouse; a press that starts and
 * finishes on the same piece deletes that piece and ends early. end restores input, camera and
 * time, and consumes only if the action asked to.
 */
using UnityEngine;
using Gesturator;

namespace Bonusator
{
    public class DestroyPieceHandler : BonusHandler
    {

        public LayerMask mask;
        public bool isActive;
        public CircleCamera cameraHandler;
        public GesturatorRoot gesturator;
        public TerrainGenerator generator;
        public GuiCountdown countdown;

        private bool isLastActionConsuming;
        private Transform rayStart;
        private Transform rayEnd;
        private Vector3 source;

        void Start()
        {
            cameraHandler = FindObjectOfType<CircleCamera>();
            gesturator = FindObjectOfType<GesturatorRoot>();
            generator = FindObjectOfType<TerrainGenerator>();
            countdown = FindObjectOfType<GuiCountdown>();
        }

        public override void action(Bonus info, bool consume = true)
        {
            this.info = info;
            // Stored because consumption happens later, in end, after the countdown or the tap.
            this.isLastActionConsuming = consume;
            gesturator.gameObject.SetActive(false);
            TimeScaler.Instance.setTime(0.002f, 0.2f, false);
            cameraHandler.dragCamera = true;
            this.isActive = true;
            // The countdown calls end when it runs out; end also cancels the countdown, so an
            // early tap stops it.
            countdown.startCountdown(5, "TAP ON POLYOMINO TO DESTROY", this.end);
        }

        void Update()
        {
            if (isActive)
            {
                handleRaycast();
            }
        }

        public void end()
        {
            gesturator.gameObject.SetActive(true);
            cameraHandler.dragCamera = false;
            TimeScaler.resetToGameTime(0.3f, false);
            if (isLastActionConsuming)
                this.consume(1);
            this.isActive = false;
            countdown.cancelCountdown();
        }

        public void handleRaycast()
        {
            // A zero source means no press this frame. A touch counts only in its Moved phase, and
            // the mouse counts while the button is held.
            this.source = Vector3.zero;
            if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                this.source = Input.GetTouch(0).position;
            }
            else if (Input.GetMouseButton(0))
            {
                this.source = Input.mousePosition;
            }
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(this.source);
            if (this.source != Vector3.zero)
            {
                if (Physics.Raycast(ray, out hit, 1000f, this.mask))
                {
                    // The first hit stores the piece (the collider's grandparent transform). Later
                    // hits while the press lasts store rayEnd, so deletion needs at least two
                    // frames over the same piece.
                    if (this.rayStart == null)
                    {
                        this.rayStart = hit.collider.transform.parent.parent;
                    }
                    else if (this.rayStart != this)
                    {
                        this.rayEnd = hit.collider.transform.parent.parent;
                    }
                }
                else
                {
                    // A miss replaces rayStart with the handler's own transform, so a press that
                    // leaves the pieces can no longer match on release.
                    this.rayStart = base.transform;
                    this.rayEnd = null;
                }
            }
            else
            {
                // On release, delete only when the press began and stayed on one piece.
                if (this.rayStart == this.rayEnd && this.rayStart != null)
                {
                    PartHandler part = this.rayStart.GetComponent<PartHandler>();
                    part.delete();
                    this.end();
                }
                this.rayStart = null;
                this.rayEnd = null;
            }
        }
    }
}

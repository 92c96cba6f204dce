/*
 * Moves one logo piece between its placed position and a spot 380 units above it, using SmoothDamp
 * once startDelay seconds have passed since the last fade call. Each piece's offset staggers its
 * delays, so pieces arrive in one order and leave in the reverse. init records the placed position
 * the first time Start or any public method runs, and parks the piece above it.
 */
using UnityEngine;
using UnityEngine.UI;

public class LogoAnimation : MonoBehaviour {
    public float offset;
    public float smooth;
    public float colorSpeed = 1;

    private Vector3 target;
    private Vector3 vel;
    private Vector3 originalTarget;

    private Transform trans;
    private float timer;
    private float colorTimer;
    private float nextColorChange;
    private float opacityTarget;
    private Image image;

    private bool fadingIn = true;

    private bool inited = false;

    public float startDelay = 0;

    void Start() {
        init();
    }

    private void init() {
        if (!inited) {
            inited = true;
            trans = transform;
            image = GetComponent<Image>();
            setOptarget();
            originalTarget = transform.localPosition;
            // originalTarget is read before the move because every later target is derived from
            // it.
            transform.localPosition = target = originalTarget + new Vector3(0, 380, 0);
        }
    }

    // Update is called once per frame
    void Update () {
        // timer restarts at 0 on each fade call, so startDelay counts from that call.
        if (timer > startDelay) {
            if (transform.localPosition.y != target.y) {
                trans.localPosition = Vector3.SmoothDamp(trans.localPosition, target, ref vel, smooth);
            }
        }
        timer += Time.deltaTime;
    }

    public void setOptarget() {
        opacityTarget = Random.Range(200, 255);
        colorTimer = 0;
        nextColorChange = Random.Range(0.8f, 3f);
    }
    
    public void fadeIn() {
        init();
        // For example, offset 3 waits 0.15 s to come in and (15-3)/20 = 0.6 s to leave.
        startDelay = (offset) / 20f;
        target = originalTarget;
        timer = 0f;
        fadingIn = true;
    }

    public void fadeOut() {
        init();
        startDelay = (15 - offset) / 20f;
        fadingIn = false;
        target = originalTarget + new Vector3(0, 380, 0);
        timer = 0f;
    }

    /// <summary>
    /// Both immediate methods move the piece at once, with no delay, and set the target so Update
    /// keeps it there.
    /// </summary>
    public void hideImmediately() {
        init();
        target = originalTarget + new Vector3(0, 380, 0);
        trans.localPosition = target;
    }

    public void showImmediately() {
        init();
        target = originalTarget;
        trans.localPosition = target;
    }

}

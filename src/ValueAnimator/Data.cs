using System;
using UnityEngine;

namespace ValueAnimator{
    /// <summary>
    /// One running tween: the value it drives, its duration, curve and the action fired once on
    /// the way.
    /// </summary>
    public class Data {
        public Transform tr;
        public Value data;
        public float time;
        public Action action;
        public float actionTimeNormalised;
        public IAnimatorCurve curve;
        public TimeType timeType;
        public bool actionInvoked;
        public bool disableProccess;
        public float progress { get; set; }

        float elapsed;
        bool started;

        public Data(Transform tr, Value data, float time, Action action, float actionTimeNormalised, IAnimatorCurve curve, TimeType timeType){
            this.tr = tr;
            this.data = data;
            this.time = time;
            this.action = action;
            // 0 (the default) means the action fires at the end.
            this.actionTimeNormalised = actionTimeNormalised <= 0 ? 1 : actionTimeNormalised;
            this.curve = curve == null ? AnimatorCurve.Linear : curve;
            this.timeType = timeType;
        }

        /// <summary>
        /// Advances by dt seconds; returns false once the tween has reached its end. A time of
        /// zero ends at once.
        /// </summary>
        public bool process(float dt){
            if (!started) {
                started = true;
                data.start(this);
            }
            elapsed += dt;
            float t = time > 0 ? Mathf.Clamp01(elapsed / time) : 1;
            progress = curve.process(t);
            if (!disableProccess) {
                data.proccess(this);
            }
            if (!actionInvoked && t >= actionTimeNormalised) {
                actionInvoked = true;
                if (action != null) {
                    action();
                }
            }
            return t < 1;
        }

        public void end(){
            data.end(this);
        }
    }
}

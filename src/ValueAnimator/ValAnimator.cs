/*
 * Runs tweens for transforms. Each Data entry is keyed by the target's instance id plus its Value
 * id, so a new animation of the same Value type on the same transform replaces the running one.
 * Update advances each entry, ends finished ones and disables the component when none remain.
 * Calls made during Update are queued and replayed after the loop. Animators with an id join a
 * static registry for GetById, and GetDefault finds or creates a shared fallback.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

namespace ValueAnimator{

    public class ValAnimator : MonoBehaviour {
        public int debugCount;
        /// <summary>
        /// Static registry shared by all animators; instanesIds is a snapshot of its keys for error
        /// messages.
        /// </summary>
        static Dictionary<string,ValAnimator> instances;
        static string[] instanesIds = new string[]{};

        Dictionary<int,Data> animated = new Dictionary<int,Data>();

        public float speedScale = 1;
        /// <summary>
        /// Awake sets it to 4/60 ≈ 0.0667 s.
        /// </summary>
        float maxDelta=1;

        /// <summary>
        /// True while Update iterates animated, so addAnimation queues instead of changing the
        /// dictionary mid-loop.
        /// </summary>
        bool inLoop;

        public string id;
        static ValAnimator _default;

        public struct Command{
            public Transform transform;
            public Value data;
            public float time;
            public Action action;
            public float actionTimeNormalised;
            public IAnimatorCurve curve;
            public TimeType timeType;

            /// <summary>
            /// A null curve becomes Linear.
            /// </summary>
            public Command(Transform transform, Value data, float time, Action action, float actionTimeNormalised, IAnimatorCurve curve = null, TimeType timeType = TimeType.RealTime) {
                this.transform = transform;
                this.data = data;
                this.time = time;
                this.action = action;
                this.actionTimeNormalised = actionTimeNormalised;
                this.curve = curve == null ? AnimatorCurve.Linear : curve;
                this.timeType = timeType;
            }
        }

        Queue<Command> waitngCommands = new Queue<Command>();

        void OnDestroy(){
            // The registry exists only once an animator with an id was enabled.
            if (id != null && instances != null) {
                instances.Remove(id);
            }
        }
        public static string[] getInstances() {
            return instanesIds;
        }
        void updateInstances() {
            instanesIds = new List<string>(instances.Keys).ToArray();
        }

        public void Awake() {
            maxDelta = (1/60f)*4;
        }


        void OnEnable(){
            // Animators without an id are never registered.
            if(this.id != string.Empty && this.id != null) {
                if (instances == null) {
                    instances = new Dictionary<string, ValAnimator>();
                }else {
                    // If any registered animator has been destroyed, the whole registry restarts,
                    // and only animators enabled after that are listed again.
                    foreach(var i in instances) {
                        if (i.Value == null) {
                            instances = new Dictionary<string, ValAnimator>();
                            break;
                        }
                    }
                }
                // Re-enabling under an existing id replaces the earlier entry.
                if (instances.ContainsKey(this.id)) {
                    instances.Remove(id);
                }
                instances.Add(this.id,this);
                updateInstances();
            }
        }

        /// <summary>
        /// Requires that an animator with an id has been enabled; a missing id throws.
        /// </summary>
        public static ValAnimator GetById(string id) {
            if (instances.ContainsKey(id)) {
                return instances[id];
            }else {
                throw new Exception("ValAnimator with id " + id + "not found");
            }
        }

        /// <summary>
        /// Order: cached instance, then an object named "_Default ValAnimator" with the component,
        /// then a newly created one.
        /// </summary>
        public static ValAnimator GetDefault() {
            if(_default != null) {
                return _default;
            }
            GameObject o = GameObject.Find("_Default ValAnimator");
            if (o != null) {
                _default = o.GetComponent<ValAnimator>();
                if (_default != null) {
                    return _default;
                }
            }

            GameObject g = new GameObject();
            _default = g.AddComponent<ValAnimator>();
            g.name = "_Default ValAnimator";
            return _default;
        }

        public void addAnimation(Command command) {
            // A replayed command keeps its stored curve and time type.
            addAnimation(command.transform, command.data, command.time, command.action, command.actionTimeNormalised, command.curve, command.timeType);
        }

        public void addAnimation(Transform transform, Action<Data> function, float time, Action action = null, float actionTimeNormalised = 0, IAnimatorCurve curve = null, TimeType timeType = TimeType.RealTime) {
            addAnimation(transform, new UniversalAnimation(function), time, action, actionTimeNormalised, curve, timeType);
        }


        /// <summary>
        /// Removes only the first entry found for the transform and returns false in every case.
        /// </summary>
        public bool removeAnimation(Transform transform) {
            int idx = -1;
            foreach(KeyValuePair<int,Data> d in animated) {
                if(d.Value.tr == transform) {
                    idx = d.Key;
                    break;
                }
            }
            if (idx!=-1) {
                animated.Remove(idx);
            }
            return false;
        }

        /// <summary>
        /// After one frame, a very large step completes the tween; the callback runs if process has
        /// not already run it, and end follows.
        /// </summary>
        System.Collections.IEnumerator ImmediatellyFinishOnNextFrame(Data dataForAnimator) {
            yield return null;
            dataForAnimator.process(10000);
            if (!dataForAnimator.actionInvoked && dataForAnimator.action != null) {
                dataForAnimator.action();
            }
            dataForAnimator.end();
        }

        public void addAnimation(Transform transform, Value data, float time, Action action = null, float actionTimeNormalised = 0, IAnimatorCurve curve = null, TimeType timeType = TimeType.RealTime) {
            if (inLoop) {
                waitngCommands.Enqueue(new Command(transform, data,time,action,actionTimeNormalised,curve,timeType));
                return;
            }
            // Durations are scaled here, once a deferred call is replayed, so a speedScale of 2
            // doubles them: 1 s becomes 2 s.
            time *= speedScale;

            // Example: instance id 1200 and a Value id of 55 give key 1255.
            int instanceId = transform.GetInstanceID() + data.getId();
            if (!transform.gameObject.activeSelf) {
                transform.gameObject.SetActive (true);
            }
            Data dataForAnimator= new Data(transform, data, time, action, actionTimeNormalised, curve, timeType );

            // Child entries of a MultiValue already running on this transform stop processing so
            // the combined entry takes over.
            if(data is MultiValue) {
                foreach(var value in ((MultiValue)data).values){
                    int valueInstanceId = transform.GetInstanceID() + value.getId();
                    if (animated.ContainsKey(valueInstanceId)) {
                        animated[valueInstanceId].disableProccess = true;
                    }
                }
            }

            if (animated.ContainsKey(instanceId)) {
                // Durations under 0.005 s, after scaling, finish via the coroutine instead of the
                // table; an existing entry under the same key is removed.
                if (time < 0.005f) {
                    StartCoroutine(ImmediatellyFinishOnNextFrame(dataForAnimator));
                    animated.Remove(instanceId);
                } else {
                    // The replaced entry gets no end call.
                    animated[instanceId] = dataForAnimator;
                }
            }else {
                if (time < 0.005) {
                    StartCoroutine(ImmediatellyFinishOnNextFrame(dataForAnimator));
                }else {
                    animated.Add(instanceId, dataForAnimator);
                }
            }
            // Update may have disabled the component when the table emptied.
            if (!enabled) {
                enabled = true;
            }
        }

        /// <summary>
        /// Drops all entries without calling end on them.
        /// </summary>
        public void resetAll() {
            animated = new Dictionary<int, Data>();
        }

        void Update(){
            // A frame longer than maxDelta advances every entry by maxDelta instead: a 0.5 s hitch
            // moves tweens only 0.0667 s.
            bool fallback = Mathf.Max(Time.unscaledDeltaTime,Time.deltaTime)>maxDelta;
            debugCount = animated.Count;
            if (animated.Count == 0) {
                enabled = false;
                return;
            }
            // Finished keys are collected and removed after the loop, while the dictionary is not
            // being read.
            int []indexOfFinished = new int[animated.Count];
            int indexInIndexes = 0;

            inLoop = true;

            for (int i = 0; i < animated.Count; i++) {
                var pair = animated.ElementAt(i);
                // RealTime entries use unscaled time; others follow Time.timeScale.
                float dt = fallback?maxDelta:(pair.Value.timeType==TimeType.RealTime?Time.unscaledDeltaTime:Time.deltaTime);
                Data tween = pair.Value;

                // process returns false once the tween is done.
                if (!tween.process(dt)) {
                    indexOfFinished[indexInIndexes] = pair.Key;
                    indexInIndexes++;
                    tween.end();
                }
            }
            foreach(var i in indexOfFinished){
                // Unfilled slots hold 0, so removal stops at the first unused slot.
                if (i == 0) {
                    break;
                }
                animated.Remove(i);
            }
            inLoop = false;
            // inLoop is false again, so the replayed commands are added directly.
            while(waitngCommands.Count>0){
                addAnimation(waitngCommands.Dequeue());
            }
        }

    }
}

/*
 * Base for animated values: proccess applies one step, and start and end are optional hooks. getId
 * hashes the type name, so all instances of one type share an id.
 */
using UnityEngine;

namespace ValueAnimator{
    public abstract class Value {
        protected bool inited = false;
        int _id = 0;
        public abstract void proccess(Data context);
        public virtual int getId() {
            if (_id == 0) {
                _id = Animator.StringToHash (this.GetType ().Name);
            }
            return _id;
        }

        public virtual void end(Data context) { }
        public virtual void start(Data context) { }
    }
}

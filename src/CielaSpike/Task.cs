using System;
using System.Collections;
using System.Threading;
using UnityEngine;

namespace CielaSpike
{
    // A coroutine whose routine starts on a worker thread. After yield Ninja.JumpToUnity the routine
    // goes on in the engine's coroutine steps (main thread), after yield Ninja.JumpBack on a worker
    // again. Other yields on the worker are skipped; on the main thread the engine handles them.
    public class Task : IEnumerator
    {
        private readonly IEnumerator routine;
        private readonly ManualResetEvent finished = new ManualResetEvent(false);
        private volatile TaskState state = TaskState.Init;
        private volatile bool onWorker = true;
        private volatile bool workerBusy;
        private bool errorLogged;
        private object current;

        public Task(IEnumerator routine)
        {
            this.routine = routine;
        }

        public TaskState State
        {
            get { return state; }
        }

        public Exception Exception { get; private set; }

        public object Current
        {
            get { return current; }
        }

        public bool MoveNext()
        {
            current = null;
            if (state == TaskState.Init)
            {
                state = TaskState.Running;
            }
            if (workerBusy)
            {
                return true;
            }
            while (state == TaskState.Running)
            {
                if (onWorker)
                {
                    workerBusy = true;
                    ThreadPool.QueueUserWorkItem(RunOnWorker);
                    return true;
                }
                object yielded;
                if (!Step(out yielded))
                {
                    break;
                }
                if (yielded == Ninja.JumpBack)
                {
                    onWorker = true;
                }
                else if (yielded != Ninja.JumpToUnity)
                {
                    current = yielded;
                    return true;
                }
            }
            if (Exception != null && !errorLogged)
            {
                errorLogged = true;
                Debug.LogException(Exception);
            }
            return false;
        }

        public void Reset()
        {
            throw new NotSupportedException();
        }

        public void Cancel()
        {
            if (state == TaskState.Init || state == TaskState.Running)
            {
                Finish(TaskState.Cancelled);
            }
        }

        // Blocks until the routine has ended; do not call it from the main thread while the routine
        // still needs the main thread.
        public void Wait()
        {
            finished.WaitOne();
        }

        private void RunOnWorker(object unused)
        {
            object yielded;
            while (Step(out yielded) && yielded != Ninja.JumpToUnity)
            {
            }
            onWorker = false;
            workerBusy = false;
        }

        // Advances the routine once; false when it has ended, was cancelled or failed.
        private bool Step(out object yielded)
        {
            yielded = null;
            try
            {
                if (state == TaskState.Running && routine.MoveNext())
                {
                    yielded = routine.Current;
                    return true;
                }
                if (state == TaskState.Running)
                {
                    Finish(TaskState.Done);
                }
            }
            catch (Exception e)
            {
                Exception = e;
                Finish(TaskState.Error);
            }
            return false;
        }

        private void Finish(TaskState end)
        {
            state = end;
            finished.Set();
        }
    }
}

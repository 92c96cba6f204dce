/*
 * Extension methods that wrap a routine in a Task and run that Task as a coroutine on the given
 * behaviour. The out overload hands back the Task, and the short overload drops it.
 */
using UnityEngine;
using System.Collections;

namespace CielaSpike
{
    public static class ThreadNinjaMonoBehaviourExtensions
    {
        public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine, out Task task)
        {
            // The Task is passed straight to StartCoroutine, so it is itself the enumerator Unity
            // steps through.
            task = new Task(routine);
            return behaviour.StartCoroutine(task);
        }

        public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine)
        {
            Task task;
            return behaviour.StartCoroutineAsync(routine, out task);
        }
    }
}

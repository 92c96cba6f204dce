/*
 * Holds two distinct marker objects that never change and can be compared by reference.
 */
using UnityEngine;


namespace CielaSpike
{
    public static class Ninja
    {
        public readonly static object JumpToUnity = new object();
        public readonly static object JumpBack = new object();
    }
}

using System;
using System.Linq;
using Gesturator;
using UnityEngine;

namespace Player
{
    /// <summary>The `swipe &lt;gesture digits&gt;` command: a finger drawn over the player's gesture pad.</summary>
    public static class Swipe
    {
        const int FramesPerLeg = 4;

        /// <summary>
        /// Touches the pad's centre, moves frame by frame through the leaf of each digit's prefix (for 32: leaf 3, then
        /// leaf 32) and lifts the finger there.
        /// </summary>
        public static void Run(string digits)
        {
            var pad = GesturatorRoot.userGesturator;
            if (pad == null || !pad.isActiveAndEnabled) throw new InvalidOperationException("no gesture pad");
            Vector3 at = pad.transform.position;
            Input.SetMouse(at, true);
            Engine.Step(1);
            int code = 0;
            foreach (char digit in digits)
            {
                code = code * 10 + (digit - '0');
                var leaf = pad.leafs.FirstOrDefault(l => l.gesture == code);
                if (leaf == null) throw new ArgumentException("no leaf " + code + " on the pad");
                Vector3 from = at, to = leaf.transform.position;
                for (int f = 1; f <= FramesPerLeg; f++)
                {
                    at = Vector3.Lerp(from, to, f / (float)FramesPerLeg);
                    Input.SetMouse(at, true);
                    Engine.Step(1);
                }
            }
            Input.SetMouse(at, false);
            Engine.Step(1);
        }
    }
}

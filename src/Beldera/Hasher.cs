/*
 * Thin wrappers over Animator.StringToHash, for one string or element-by-element over an array.
 */
using UnityEngine;

namespace Beldera {
    public class Hasher {
        public static int stringToHash(string str) {
            return Animator.StringToHash(str);
        }

        public static int[] stringToHash(string[] str) {
            // The output is the same length and order as the input, so index i of the result is
            // the hash of str[i].
            int[] intTable = new int[str.Length];
            for (int i = 0; i < str.Length; i++) {
                intTable[i] = Animator.StringToHash(str[i]);
            }
            return intTable;
        }
    }
}

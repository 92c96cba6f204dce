/*
 * Small integer helpers: a modulo that never returns a negative value for a positive divisor, and
 * a split of numbers into single-digit values.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Beldera {
    public static class CaMath {
        public static int mod(int x, int m) {
            int r = x % m;
            // For example, mod(-7, 3): -7 % 3 is -1, and adding 3 gives 2.
            return r < 0 ? r + m : r;
        }

        public static int[] stringToDigits(string num) {
            List<int> digits = new List<int>();
            foreach (char ch in num) {
                int digit = ch - '0';
                // Uppercase letters map past 9 so that 'A' becomes 10 ('A' - '0' is 17, minus 7),
                // 'F' becomes 15, and so on.
                if (digit > 9) digit -= 7;
                digits.Add(digit);
            }
            return digits.ToArray();
        }

        public static int[] intToDigits(int num){
            // For example, 305 gives [3, 0, 5].
            return stringToDigits (""+num);
        }
    }
}

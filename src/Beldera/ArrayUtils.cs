/*
 * Generic array helpers. They convert a rectangular array to a jagged one, rotate a jagged matrix,
 * test membership, log a matrix in the editor, and join elements into a string. The matrix helpers
 * treat a jagged array as rows indexed [row][column], so multiToJagged output can be fed straight
 * into rotateArray or printMatrix.
 */
using UnityEngine;
using System;

namespace Beldera {
    public class ArrayUtils {
        /// <summary>
        /// Each output row gets its own copy of the elements, so changing the result does not alter
        /// the source array.
        /// </summary>
        public static T[][] multiToJagged<T>(T[,] array) {
            T[][] output = new T[array.GetLength(0)][];

            for (int i = 0; i < output.Length; i++) {
                output[i] = new T[array.GetLength(1)];
                for (int j = 0; j < output[i].Length; j++) {
                    output[i][j] = array[i, j];
                }
            }

            return output;
        }

        /// <summary>
        /// This is a linear scan that stops at the first element whose Equals returns true.
        /// </summary>
        public static bool Contains<T>(T[] array, T item) where T : IEquatable<T> {
            for (int i = 0; i < array.Length; i++) {
                if (array[i].Equals(item)) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Rotates a matrix 90 degrees clockwise, and sizes the output from row 0, so the rows are
        /// taken to be equal in length. For example, [[1,2],[3,4]] becomes [[3,1],[4,2]], and a 2x3
        /// matrix becomes 3x2.
        /// </summary>
        public static T[][] rotateArray<T>(T[][] array) {
            T[][] output = new T[array[0].Length][];
            for (int i = 0; i < array[0].Length; ++i) {
                output[i] = new T[array.Length];
                for (int j = 0; j < array.Length; ++j) {
                    output[i][j] = array[array.Length - 1 - j][i];
                }
            }

            return output;
        }

        public static void printMatrix<T>(T[][] matrix) {
            // Outside the editor, this returns before building the string.
            if (!Application.isEditor) return;

            string outMessage = string.Empty;
            for (int i = 0; i < matrix.Length; i++) {
                outMessage += "\n";
                for (int j = 0; j < matrix[i].Length; j++) {
                    // Every element, including the last in a row, is followed by " - ".
                    outMessage += matrix[i][j] + " - ";
                }
            }
            Debug.Log(outMessage);
        }

        /// <summary>
        /// Null data gives an empty string. The separator goes only between elements, so {1,2,3}
        /// with "," gives "1,2,3".
        /// </summary>
        public static string Join<T>(string separator, T[] data){
            if (data == null)
                return string.Empty;

            var joined = new System.Text.StringBuilder ();
            for (int i = 0; i < data.Length; i++) {
                if(i> 0) joined.Append(separator);
                joined.Append (data [i].ToString()); 
            }
            return joined.ToString();
        }
    }
}

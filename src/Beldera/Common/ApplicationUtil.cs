/*
 * Reports the build platform and packs the dot-separated Application.version into a single
 * integer.
 */
using UnityEngine;

namespace Beldera.Common {
    public class ApplicationUtil {
        public static RuntimePlatform TargetPlatform{
            get{
                // This always returns Android, whatever the running platform is.
                return RuntimePlatform.Android;
            }
        }

        /// <summary>
        /// Reads the parts from last to first, and each numeric part is worth 100 times the one to
        /// its right. For example, "1.2.3" gives 3 + 2*100 + 1*10000 = 10203. A part that does not
        /// parse is skipped and does not advance the multiplier, so each part is assumed to stay
        /// below 100.
        /// </summary>
        public static int IntVersion(){
            string[] parts = UnityEngine.Application.version.Split (new char[]{ '.' });
            int multiplier = 1;
            int version = 0;
            for (int i = parts.Length - 1; i >= 0; i--) {
                int v;
                if (int.TryParse (parts [i], out v)) {
                    version += v * multiplier;
                    multiplier *= 100;
                }
            }
            return version;
        }
    }
}

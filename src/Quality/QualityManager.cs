using System;
using UnityEngine;

namespace Quality
{
    /// <summary>
    /// The graphics quality level: kept in PlayerPrefs, applied to the engine and announced.
    /// </summary>
    public static class QualityManager
    {
        public static class Mode
        {
            public const int LOW = 1, MEDIUM = 2, HIGH = 3;
        }

        const string Key = "quality";

        public static event Action<int> OnQualityChanged;

        public static int Quality
        {
            get { return PlayerPrefs.GetInt(Key, Mode.HIGH); }
            set
            {
                PlayerPrefs.SetInt(Key, value);
                QualitySettings.SetQualityLevel(value);
                if (OnQualityChanged != null)
                    OnQualityChanged(value);
            }
        }
    }
}

/*
 * Maps a runtime Type to its typed database. It checks the type against eight known types and
 * calls JSONBaseManager.getDatabase with that type as the generic argument and the type's simple
 * name as the first argument, passing the optional source through.
 */
using UnityEngine;
using System;

namespace Beldera.JSONBase
{
    public static class TypeCollector
    {
        public static IDatabase getDb(Type type, string source = null)
        {
            if (type == typeof(TrickInfo)) { return JSONBaseManager.getDatabase<TrickInfo>(type.Name, source); }
            if (type == typeof(Gesturator.Gesture)) { return JSONBaseManager.getDatabase<Gesturator.Gesture>(type.Name, source); }
            if (type == typeof(MotionModeManager.AnimationState)) { return JSONBaseManager.getDatabase<MotionModeManager.AnimationState>(type.Name, source); }
            if (type == typeof(CornerCrashChecker.CornerCrashState)) { return JSONBaseManager.getDatabase<CornerCrashChecker.CornerCrashState>(type.Name, source); }
            if (type == typeof(MatchOffset)) { return JSONBaseManager.getDatabase<MatchOffset>(type.Name, source); }
            if (type == typeof(TutorialStep)) { return JSONBaseManager.getDatabase<TutorialStep>(type.Name, source); }
            if (type == typeof(Challenges.Challenge)) { return JSONBaseManager.getDatabase<Challenges.Challenge>(type.Name, source); }
            if (type == typeof(Hint)) { return JSONBaseManager.getDatabase<Hint>(type.Name, source); }

            // Any other type logs an error and returns null, so callers must handle null.
            // Supporting a new type means adding another branch above.
            Debug.LogError("Add " + type.Name + " to TypeCollector!");
            return null;
        }
    }
}

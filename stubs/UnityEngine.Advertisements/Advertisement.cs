// Stand-in for the legacy Unity Ads API (written from the game's calls): not ready before Initialize; nobody watches a
// shown ad, so it ends at once as skipped (no reward), unless a test holds it: then it ends only on the test's own
// FinishShowForTests.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public string gamerSid { get; set; }
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isSupported { get { return true; } }
        public static bool isInitialized { get; private set; }
        public static string gameId { get; private set; }
        public static bool testMode { get; private set; }
        public static bool isShowing { get; private set; }
        public static string pendingPlacement { get; private set; }
        static ShowOptions pendingOptions;
        public static bool HoldShowForTests { get; set; }

        public static void Initialize(string gameId, bool testMode)
        {
            Advertisement.gameId = gameId;
            Advertisement.testMode = testMode;
            isInitialized = true;
        }

        public static bool IsReady() { return isInitialized && !isShowing; }
        public static bool IsReady(string placementId) { return IsReady(); }

        public static void Show() { Show(null, null); }
        public static void Show(ShowOptions showOptions) { Show(null, showOptions); }
        public static void Show(string placementId) { Show(placementId, null); }
        public static void Show(string placementId, ShowOptions showOptions)
        {
            isShowing = true;
            pendingPlacement = placementId;
            pendingOptions = showOptions;
            if (!HoldShowForTests) FinishShowForTests(ShowResult.Skipped);
        }

        // Test side: ends the ad being shown with the given result and reports it to its callback.
        public static void FinishShowForTests(ShowResult result)
        {
            ShowOptions options = pendingOptions;
            isShowing = false;
            pendingPlacement = null;
            pendingOptions = null;
            if (options != null && options.resultCallback != null) options.resultCallback(result);
        }

        // Test and host side: back to the state before Initialize.
        public static void ResetForTests()
        {
            HoldShowForTests = false;
            isInitialized = false;
            gameId = null;
            testMode = false;
            isShowing = false;
            pendingPlacement = null;
            pendingOptions = null;
        }
    }
}

// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad is ready and Show answers Failed, unless a test says otherwise.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        static bool readyForTest;
        static ShowResult resultForTest = ShowResult.Failed;

        /// <summary>Placements passed to Show, in order, so a run or a test can read them.</summary>
        public static readonly List<string> ShownPlacements = new List<string>();

        /// <summary>Test hook: makes every placement ready (or not ready again).</summary>
        public static void SetReadyForTest(bool ready) { readyForTest = ready; }

        /// <summary>Test hook: the result Show answers with from now on (default Failed).</summary>
        public static void SetResultForTest(ShowResult result) { resultForTest = result; }

        public static bool IsReady(string placementId) { return readyForTest; }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShownPlacements.Add(placementId);
            ShowResult result = readyForTest ? resultForTest : ShowResult.Failed;
            Debug.Log("[Advertisement] Show '" + placementId + "': " + result);
            if (showOptions != null && showOptions.resultCallback != null)
                showOptions.resultCallback(result);
        }
    }
}

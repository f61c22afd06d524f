// Stand-in for Unity Ads (UnityEngine.Advertisements): an ad service that is always ready; Show logs and calls back Finished.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool IsReady(string placementId = null) { return true; }

        public static void Show(string placementId = null, ShowOptions options = null)
        {
            Debug.Log("[UnityAds] Show " + (placementId ?? "default placement") + ": Finished");
            if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished);
        }
    }
}

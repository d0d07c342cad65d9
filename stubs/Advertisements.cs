// Stand-in for the Unity Ads service (UnityEngine.Advertisements). No ad network is reachable here:
// an ad is always loaded, and Show reports the viewer's result, Finished unless a test sets another.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static ShowResult result = ShowResult.Finished;

        public static bool IsReady(string placementId) => true;

        public static void Show(string placementId) => Show(placementId, new ShowOptions());

        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("ad " + placementId + ": " + result);
            options.resultCallback?.Invoke(result);
        }
    }
}

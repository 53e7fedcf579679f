// Stand-in for the Unity Ads service (UnityEngine.Advertisements): ready once initialized; Show
// prints which ad was shown. No ad is fetched or shown. Not the service itself.
namespace UnityEngine.Advertisements
{
    public class ShowOptions { }

    public static class Advertisement
    {
        static bool initialized;

        public static void Initialize(string gameId, bool testMode) { initialized = true; }
        public static bool IsReady(string placementId = null) { return initialized; }
        public static void Show() { Show(null, null); }
        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("Advertisement shown: " + (placementId ?? "default ad"));
        }
    }
}

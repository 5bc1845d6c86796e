// Stand-in for Unity Ads (UnityEngine.Advertisements): no network; ready once initialized, and every ad shown ends Finished.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions { public Action<ShowResult> resultCallback { get; set; } }

    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }
        public static bool debugMode { get; set; }
        public static void Initialize(string gameId) => isInitialized = true;
        public static bool IsReady(string placementId = null) => isInitialized;
        /// <summary>
        /// Calls back inside Show; real Unity Ads calls back only after the ad closes.
        /// </summary>
        public static void Show(string placementId = null, ShowOptions showOptions = null) =>
            showOptions?.resultCallback?.Invoke(isInitialized ? ShowResult.Finished : ShowResult.Failed);
        internal static void Reset() { isInitialized = false; debugMode = false; }
    }
}

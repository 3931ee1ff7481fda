// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad is ever ready and a show answers
// Failed on a later frame, unless a test sets Advertisement.TestResult.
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
        // Test hook: when set, an ad is ready and every show ends with this result.
        public static ShowResult? TestResult;

        // Test hook: back to not initialised and no fill.
        public static void TestReset()
        {
            isInitialized = false;
            TestResult = null;
        }

        public static bool isSupported { get { return true; } }
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
        }

        public static bool IsReady(string placementId)
        {
            return isInitialized && TestResult.HasValue;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = IsReady(placementId) ? TestResult.Value : ShowResult.Failed;
            Console.WriteLine("Advertisement.Show " + placementId + ": " + result);
            if (options != null && options.resultCallback != null)
                EngineLoop.NextFrame(() => options.resultCallback(result));
        }
    }
}

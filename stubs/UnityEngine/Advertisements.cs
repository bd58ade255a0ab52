// Stand-in for Unity Ads (UnityEngine.Advertisements): a video is always ready, and showing one
// reports at once that it was watched to the end.
// Test hook: SetNextResult makes the next video shown report the result given instead.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        Action<ShowResult> callback;

        public Action<ShowResult> resultCallback
        {
            get { return callback; }
            set { callback = value; }
        }
    }

    public static class Advertisement
    {
        static bool showing;
        static ShowResult nextResult = ShowResult.Finished;

        public static void SetNextResult(ShowResult result)
        {
            nextResult = result;
        }

        public static bool isSupported
        {
            get { return true; }
        }

        public static bool isShowing
        {
            get { return showing; }
        }

        public static void Initialize(string appId, bool testMode)
        {
            Console.WriteLine(string.Format("Advertisement.Initialize {0} test:{1}", appId, testMode));
        }

        public static bool IsReady(string zoneId)
        {
            return true;
        }

        public static void Show(string zoneId, ShowOptions options)
        {
            ShowResult result = nextResult;
            nextResult = ShowResult.Finished;
            Console.WriteLine(string.Format("Advertisement.Show {0}: {1}", zoneId, result));
            showing = true;
            try
            {
                if (options != null && options.resultCallback != null)
                {
                    options.resultCallback(result);
                }
            }
            finally
            {
                showing = false;
            }
        }
    }
}

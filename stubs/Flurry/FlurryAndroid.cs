// Stand-in for Flurry's Android analytics plug-in (Analytics.FlurryAndroid): prints what it is told.
using System;

namespace Analytics
{
    public static class FlurryAndroid
    {
        public static void Init(string apiKey)
        {
            Console.WriteLine(string.Format("FlurryAndroid.Init {0}", apiKey));
        }

        public static void OnStartSession()
        {
            Console.WriteLine("FlurryAndroid.OnStartSession");
        }

        public static void SetVersionName(string versionName)
        {
            Console.WriteLine(string.Format("FlurryAndroid.SetVersionName {0}", versionName));
        }
    }
}

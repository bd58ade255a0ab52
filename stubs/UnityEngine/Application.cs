// Stand-in for Unity's UnityEngine.Application, Screen, Time, Random, SystemInfo and their enums: an Android phone the host configures.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static string dataPath;
        internal static LogCallback logCallback;

        /// <summary>
        /// Always Android here; Unity reports the platform the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string loadedLevelName = string.Empty;

        // The host may point it anywhere; by default a folder beside the build output.
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    dataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
                }
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set { dataPath = value; }
        }

        internal static void Reset()
        {
            logCallback = null;
            loadedLevelName = string.Empty;
        }

        public static void LoadLevel(string name)
        {
            Player.LoadScene(name);
        }

        public static void RegisterLogCallback(LogCallback handler)
        {
            logCallback = handler;
        }

        public static void OpenURL(string url)
        {
            // Nothing is opened, only printed; Unity hands the URL to the device to open.
            Console.WriteLine("OpenURL: " + url);
        }

        public static void Quit()
        {
            Player.quitRequested = true;
        }
    }

    public static class Screen
    {
        public static int width = 720;
        public static int height = 1280;
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
    }

    // Fixed frames of 1/30 s; the game clock is scaled by timeScale, realtimeSinceStartup is not.
    public static class Time
    {
        const double Frame = 1.0 / 30.0;
        static double now;
        static double real;
        static double levelStart;
        static double fixedNow;
        static float frameDelta;
        static bool inFixed;

        public static float timeScale = 1f;

        public static float deltaTime { get { return inFixed ? (float)Frame : frameDelta; } }
        public static float time { get { return (float)now; } }
        /// <summary>
        /// Moves only by whole frames in Advance, so it stands still within a frame, unlike
        /// Unity's, which reads the real clock.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)real; } }
        public static float timeSinceLevelLoad { get { return (float)(now - levelStart); } }
        internal static int frameCount;

        internal static void Reset()
        {
            now = real = levelStart = fixedNow = 0;
            frameDelta = 0;
            inFixed = false;
            frameCount = 0;
            timeScale = 1f;
        }

        internal static void Advance()
        {
            frameCount++;
            real += Frame;
            frameDelta = (float)(Frame * timeScale);
            now += Frame * timeScale;
        }

        internal static bool TakeFixedStep()
        {
            if (fixedNow + Frame > now + 1e-6)
            {
                return false;
            }
            fixedNow += Frame;
            inFixed = true;
            return true;
        }

        internal static void EndFixedSteps()
        {
            inFixed = false;
        }

        internal static void LevelLoaded()
        {
            levelStart = now;
        }
    }

    public static class Random
    {
        static System.Random rng = new System.Random(0);

        internal static void Reset()
        {
            seed = 0;
        }

        // Unity seeds it from the clock at startup; here a start begins at 0, so tests repeat, and the
        // console host seeds it from the clock as Unity's player does.
        public static int seed
        {
            set { rng = new System.Random(value); }
        }

        public static float value { get { return (float)rng.NextDouble(); } }

        /// <summary>
        /// NextDouble stays below 1, so max is never returned, though Unity's float Range includes
        /// max.
        /// </summary>
        public static float Range(float min, float max)
        {
            return min + (float)rng.NextDouble() * (max - min);
        }

        public static int Range(int min, int max)
        {
            return max <= min ? min : rng.Next(min, max);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = rng.NextDouble() * Math.PI * 2;
                double r = Math.Sqrt(rng.NextDouble());
                return new Vector2((float)(Math.Cos(angle) * r), (float)(Math.Sin(angle) * r));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double z = rng.NextDouble() * 2 - 1;
                double angle = rng.NextDouble() * Math.PI * 2;
                double r = Math.Sqrt(1 - z * z);
                return new Vector3((float)(Math.Cos(angle) * r), (float)(Math.Sin(angle) * r), (float)z);
            }
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier = "00000000-0000-0000-0000-000000000000";
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum SystemLanguage
    {
        Chinese, English, French, German, Italian, Korean, Russian, Spanish
    }
}

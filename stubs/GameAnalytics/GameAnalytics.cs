// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK): nothing is sent; each event prints what it
// received. It prints to the console, not through Debug, as SGAnalytics turns Debug logs into error
// events and sends them from inside a loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public class GameAnalytics : MonoBehaviour
    {
        public class Settings
        {
            public string[] Build;
            public bool InfoLogEditor;
            public bool InfoLogBuild;
            public bool SubmitErrors;
            public bool SubmitFpsAverage;
            public bool SubmitFpsCritical;
            public int FpsCriticalThreshold;
            public List<string> ResourceItemTypes;
            public List<string> ResourceCurrencies;

            /// <summary>
            /// Empty here, so the key is dropped; the SDK's Settings stores the game key at that
            /// index.
            /// </summary>
            public void UpdateGameKey(int index, string value)
            {
            }

            /// <summary>
            /// Empty here as well, so the secret key is dropped too.
            /// </summary>
            public void UpdateSecretKey(int index, string value)
            {
            }
        }

        static Settings settings = new Settings();

        public static Settings SettingsGA
        {
            get { return settings; }
        }

        public static void NewErrorEvent(GA_Error.GAErrorSeverity severity, string message)
        {
            GA_Error.NewEvent(severity, message);
        }
    }

    public static class GA_Design
    {
        public static void NewEvent(string eventName, float eventValue)
        {
            Console.WriteLine(string.Format("GameAnalytics design: {0} {1}", eventName, eventValue));
        }

        public static void NewEvent(string eventName)
        {
            Console.WriteLine(string.Format("GameAnalytics design: {0}", eventName));
        }
    }

    public static class GA_Business
    {
        public static void NewEvent(string currency, int amount, string itemType, string itemId, string cartType)
        {
            Console.WriteLine(string.Format("GameAnalytics business: {0} {1} {2} {3} {4}", currency, amount, itemType, itemId, cartType));
        }

        /// <summary>
        /// Receipt and signature are taken but never used or printed here; the SDK sends them with
        /// the event so that the purchase can be validated.
        /// </summary>
        public static void NewEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
        {
            Console.WriteLine(string.Format("GameAnalytics business (Google Play): {0} {1} {2} {3} {4}", currency, amount, itemType, itemId, cartType));
        }
    }

    public static class GA_Progression
    {
        public enum GAProgressionStatus
        {
            GAProgressionStatusComplete = 2
        }

        public static void NewEvent(GAProgressionStatus status, string progression01)
        {
            Print(status, progression01, null);
        }

        public static void NewEvent(GAProgressionStatus status, string progression01, string progression02)
        {
            Print(status, progression01 + ":" + progression02, null);
        }

        public static void NewEvent(GAProgressionStatus status, string progression01, string progression02, string progression03)
        {
            Print(status, progression01 + ":" + progression02 + ":" + progression03, null);
        }

        public static void NewEvent(GAProgressionStatus status, string progression01, int score)
        {
            Print(status, progression01, score);
        }

        public static void NewEvent(GAProgressionStatus status, string progression01, string progression02, int score)
        {
            Print(status, progression01 + ":" + progression02, score);
        }

        public static void NewEvent(GAProgressionStatus status, string progression01, string progression02, string progression03, int score)
        {
            Print(status, progression01 + ":" + progression02 + ":" + progression03, score);
        }

        static void Print(GAProgressionStatus status, string progression, object score)
        {
            Console.WriteLine(string.Format("GameAnalytics progression: {0} {1} {2}", status, progression, score).TrimEnd());
        }
    }

    public static class GA_Resource
    {
        public enum GAResourceFlowType
        {
            GAResourceFlowTypeSink = 2
        }

        public static void NewEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Console.WriteLine(string.Format("GameAnalytics resource: {0} {1} {2} {3} {4}", flowType, currency, amount, itemType, itemId));
        }
    }

    public static class GA_Error
    {
        // Debug..Critical are 1..5, as SGCenter's VerbosityLevel, which SGAnalytics compares them with.
        public enum GAErrorSeverity
        {
            GAErrorSeverityDebug = 1,
            GAErrorSeverityInfo = 2,
            GAErrorSeverityWarning = 3,
            GAErrorSeverityError = 4,
            GAErrorSeverityCritical = 5
        }

        public static void NewEvent(GAErrorSeverity severity, string message)
        {
            Console.WriteLine(string.Format("GameAnalytics error: {0} {1}", severity, message));
        }
    }
}

// Stand-in for Prime31's Play Games services plug-in (PlayGameServices, GPGManager): sign-in
// succeeds at once; leaderboard and achievement calls print what they were asked.
using System;

namespace Prime31
{
    public static class PlayGameServices
    {
        static bool signedIn;

        public static bool isSignedIn()
        {
            return signedIn;
        }

        public static void authenticate()
        {
            Console.WriteLine("PlayGameServices.authenticate");
            signedIn = true;
            // Raised before authenticate returns, with a fixed player id; the plug-in raises it
            // later, once Google Play has answered.
            GPGManager.RaiseAuthenticationSucceeded("player");
        }

        public static void signOut()
        {
            Console.WriteLine("PlayGameServices.signOut");
            signedIn = false;
        }

        public static void showLeaderboards()
        {
            Console.WriteLine("PlayGameServices.showLeaderboards");
        }

        public static void showLeaderboard(string leaderboardId)
        {
            Console.WriteLine(string.Format("PlayGameServices.showLeaderboard {0}", leaderboardId));
        }

        public static void submitScore(string leaderboardId, long score, string scoreTag)
        {
            Console.WriteLine(string.Format("PlayGameServices.submitScore {0} {1}", leaderboardId, score));
        }

        public static void showAchievements()
        {
            Console.WriteLine("PlayGameServices.showAchievements");
        }

        public static void revealAchievement(string achievementId)
        {
            Console.WriteLine(string.Format("PlayGameServices.revealAchievement {0}", achievementId));
        }

        public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
        {
            // showsCompletionNotification is ignored here, since nothing is shown.
            Console.WriteLine(string.Format("PlayGameServices.unlockAchievement {0}", achievementId));
        }

        public static void incrementAchievement(string achievementId, int numSteps)
        {
            Console.WriteLine(string.Format("PlayGameServices.incrementAchievement {0} {1}", achievementId, numSteps));
        }
    }

    public static class GPGManager
    {
        public static event Action<string> authenticationSucceededEvent;

        // Sign-in always succeeds, so this is never raised.
        public static event Action<string> authenticationFailedEvent
        {
            add { }
            remove { }
        }

        internal static void RaiseAuthenticationSucceeded(string playerId)
        {
            if (authenticationSucceededEvent != null)
            {
                authenticationSucceededEvent(playerId);
            }
        }
    }
}

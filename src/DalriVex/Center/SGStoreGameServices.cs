/*
 * Wraps the Prime31 Play Game Services plugin for leaderboards, achievements and sign-in. On Awake
 * the component records the current sign-in state and, if the SGCenter settings enable
 * autoConnect, starts authentication. The static connected flag is shared by Awake, the
 * authentication handlers and Logout. The other static methods forward straight to the plugin and
 * do not need an instance.
 */
using UnityEngine;
using System;
using Prime31;

namespace DalriVex.Center {
	public class SGStoreGameServices : MonoBehaviour {
		#region Unity
		static private bool connected = false;

		static private SGStoreGameServices instance = null;

		public static bool Initialized {
			get {
				return instance != null;
			}
		}

		void Awake() {
			instance = this;
			connected = PlayGameServices.isSignedIn();
			if (connected) {
				Debug.Log("StoreGameServices is Connected!");
			} else {
				Debug.Log("StoreGameServices is not connected");
			}
			// Reads SGCenter.instance, so SGCenter must exist before this Awake runs.
			if (connected == false && SGCenter.instance.storeServicesSettings.autoConnect) {
				Authenticate();
			}
		}
			
		public delegate void DAuthenticateResult(bool result, string error);

		/// <summary>
		/// Holds the last result seen by Awake or Authenticate; Logout clears it.
		/// </summary>
		public static bool IsConnected {
			get {
				return connected;
			}
		}

		/// <summary>
		/// The callback gets the success flag and the plugin's string for that event. Each handler
		/// unsubscribes both, so one call reacts to a single result.
		/// </summary>
		public static void Authenticate(DAuthenticateResult callback = null) {
			Debug.Log("Connecting to Play Services...");
			Action<string> successDelegate = null;
			Action<string> failDelegate = null;
			// The handlers are declared as null first so that either one, once it fires, can
			// unsubscribe both.
			successDelegate = delegate(string data) {
				Prime31.GPGManager.authenticationSucceededEvent -= successDelegate;
				Prime31.GPGManager.authenticationFailedEvent -= failDelegate;
				connected = true;
				Debug.Log("StoreGameServices Connected!");
				if (callback != null) {
					callback(true, data);
				}
			};
			failDelegate = delegate(string data) {
				Prime31.GPGManager.authenticationSucceededEvent -= successDelegate;
				Prime31.GPGManager.authenticationFailedEvent -= failDelegate;
				connected = false;
				Debug.LogWarning("StoreGameServices Failed to connect! " + data);
				if (callback != null) {
					callback(false, data);
				}
			};
			// Both handlers are subscribed before authenticate() is called, so a result raised
			// during the call is still caught.
			Prime31.GPGManager.authenticationSucceededEvent += successDelegate;
			Prime31.GPGManager.authenticationFailedEvent += failDelegate;
			Prime31.PlayGameServices.authenticate ();
		}

		public static void Logout() {
			Prime31.PlayGameServices.signOut ();
			connected = false;
		}

		#endregion

		#region Leaderboards
		public static void ShowLeaderboards() {
			Prime31.PlayGameServices.showLeaderboards ();
		}

		public static void ShowLeaderboard(string id) {
			Prime31.PlayGameServices.showLeaderboard (id);
		}

		public static void SubmitScore(string id, long score) {
			Prime31.PlayGameServices.submitScore (id, score, string.Empty);
		}
		#endregion

		#region Achiements
		public static void ShowAchievements() {
			Prime31.PlayGameServices.showAchievements ();
		}

		public static void RevealAchievement(string id) {
			Prime31.PlayGameServices.revealAchievement (id);
		}

		public static void UnlockAchievement(string id, bool showNotification = true) {
            // Sends an analytics design event named after the achievement on every call, before
            // asking the plugin to unlock it.
            SGAnalytics.NewDesignEvent ("AchievementUnlocked:" + id);
			Prime31.PlayGameServices.unlockAchievement (id, showNotification);
		}

		public static void IncrementAchievementProgress(string id, int stepsToAdd, int maxSteps) {
			// Only stepsToAdd is passed to the plugin as the increment.
			Prime31.PlayGameServices.incrementAchievement (id, stepsToAdd);
		}
		#endregion
	}
}

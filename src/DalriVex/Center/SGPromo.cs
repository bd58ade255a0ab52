/*
 * Loads promotional offers from SGCenter.Client, shows one at random as a full-screen banner drawn
 * with immediate-mode GUI, and reports what the user did with it. StartCallback and CheckCallback
 * only raise flags, and FixedUpdate turns those flags into coroutines that load offer images and
 * the reward icon, and into the reward event. ShowPromo picks an offer and restarts a grow
 * animation that Update drives and OnGUI draws. A finished touch goes to Click, which chooses the
 * close or the install path; HideBanner reports that choice to the server, and the server's reply
 * clears the banner and calls the caller's callback. All state lives on the single static instance
 * set in Awake.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using DalriVex.Center;
using DalriVex.Center.Client;
using DalriVex.Center.Client.Response;

namespace DalriVex.Center {
	public class SGPromo : MonoBehaviour {
		/// <summary>
		/// Raised from FixedUpdate with SGCenter.Client.Rewards, only after a hook asked for a
		/// reward check and at least one reward is present.
		/// </summary>
		public delegate void DRewardReceived(IEnumerable<Reward> rewards);
		public static event DRewardReceived OnRewardReceived;

#region Unity

		/// <summary>
		/// Holds only offers whose landscape and portrait downloads both succeeded; a reload
		/// empties it, and HideBanner removes the offer that was shown.
		/// </summary>
		private List<PromoOffer> offers;
		/// <summary>
		/// Set by the hooks and cleared by FixedUpdate when acted on, so each request runs once.
		/// </summary>
		private bool needUpdateOffers = false;
		private bool needUpdateRewards = false;
		private bool needUpdateMyIcon = false;
		/// <summary>
		/// Filled inside the server reply in HideBanner and opened on the next Update, then
		/// cleared.
		/// </summary>
		private string needOpenUrl = null;
		private bool testing = false;
		private Texture2D myRewardIcon = null;

		/// <summary>
		/// A 1x1 texture stretched over the whole screen as a solid background; ShowPromo recolours
		/// it for each offer.
		/// </summary>
		private Texture2D bgTexture;
		private PromoOffer showingPromo = null;

		/// <summary>
		/// True from HideBanner until the next ShowPromo; meanwhile OnGUI shows LOADING in place of
		/// the image, and further taps are ignored.
		/// </summary>
		private bool loading = false;

		private static SGPromo instance = null;

		void Awake() {
			Debug.Log("SGPromo initilized");
			instance = this;
			bgTexture = new Texture2D(1, 1);
			bgTexture.SetPixel(0, 0, Color.black);
			bgTexture.Apply();
			offers = new List<PromoOffer>();
		}

		public static bool IsPromoReady {
			get {
				if (instance == null) {
					return false;
				}
				return instance.offers.Count > 0;
			}
		}

		public static bool IsShowingBanner {
			get {
				if (instance == null) {
					return false;
				}
				return instance.showingPromo != null;
			}
		}

		/// <summary>
		/// The reward strip needs a rewarded offer, a positive reward amount and a loaded icon; if
		/// any one is missing, the image uses the full screen.
		/// </summary>
		private bool IsRewaredShow {
			get {
				return showingPromo != null && showingPromo.rewarded && SGCenter.Client.MyRewardAmount > 0 && myRewardIcon != null;
			}
		}

		public enum PromoStatusEnum {
			Clicked,
			Showed,
			Skipped,
		}

		public delegate void DPromoResult(PromoStatusEnum status);
		private DPromoResult callback = null;

		/// <summary>
		/// Reports Skipped at once when no offer is loaded. Otherwise it stores the callback, picks
		/// an offer, restarts the animation clock and recolours the background.
		/// </summary>
		public static void ShowPromo(DPromoResult callback = null) {
			if (!IsPromoReady) {
				if (callback != null) {
					callback(PromoStatusEnum.Skipped);
				}
				return;
			}
			instance.loading = false;
			instance.sizeK = 0.5f;
			instance.callback = callback;
			// Sorting by a fresh random key per element shuffles the list; it is non-empty because
			// IsPromoReady passed.
			instance.showingPromo = instance.offers.OrderBy(o => UnityEngine.Random.value).FirstOrDefault();
			instance.startTime = Time.time;
			instance.bgTexture.SetPixel(0, 0, instance.showingPromo.bgColor);
			instance.bgTexture.Apply();
		}

		/// <summary>
		/// The fitted image rect from the last OnGUI pass, which Click uses to place the close
		/// button.
		/// </summary>
		private Rect bannerRect;
		private float sizeK;
		private float startTime;

		/// <summary>
		/// Returns the largest rect with the texture's aspect ratio, centred in rect and measured
		/// from (0,0); OnGUI only passes rects at the origin. Example: a 200x100 texture (ratio 2)
		/// in an 800x600 rect (ratio 1.33) is wide, giving (0, 100, 800, 400).
		/// </summary>
		private static Rect FitToRect(Texture2D texture, Rect rect) {
			float ratio = ((float)texture.width) / ((float)texture.height);
			float rectRatio = rect.width / rect.height;
			if (ratio > rectRatio) {
				// Wide image
				float neededW = rect.width;
				float neededH = neededW / ratio;
				return new Rect(0, (rect.height - neededH) * 0.5f, rect.width, neededH);
			}
			// Thin image
			float neededH2 = rect.height;
			float neededW2 = ratio * neededH2;
			return new Rect((rect.width - neededW2) * 0.5f, 0, neededW2, rect.height);
		}

		void OnGUI() {
			if (IsShowingBanner == false) {
				return;
			}
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), bgTexture);
			// Any orientation other than the two landscape and two portrait values leaves img
			// null.
			var realOrientation = GetDeviceOrientation();
			Texture2D img = null;
			if (realOrientation == ScreenOrientation.LandscapeRight || realOrientation == ScreenOrientation.LandscapeLeft) {
				img = showingPromo.landscapeImage;
			} else if (realOrientation == ScreenOrientation.Portrait || realOrientation == ScreenOrientation.PortraitUpsideDown) {
				img = showingPromo.portraitImage;
			}
			var rect = new Rect(0, 0, Screen.width, Screen.height);
			// The reward strip is 8% of the shorter screen side; on 1080x1920 that is 86.4 px, and
			// the label font is 80% of it.
			var height = Mathf.Min(Screen.width, Screen.height) * 0.08f;
			if (IsRewaredShow) {
				rect = new Rect(rect.x, rect.y, rect.width, rect.height - height);
			}
			rect = FitToRect(img, rect);
			bannerRect = rect;
			if (loading) {
				// Draw label with text LOADING
				GUI.Label(new Rect(0, 0, Screen.width, Screen.height), "LOADING", new GUIStyle() {
					fontSize = (int)(height * 0.8f),
					normal = new GUIStyleState() {
						textColor = showingPromo.rewardLabelColor
					},
					alignment = TextAnchor.MiddleCenter,
					stretchWidth = true,
					wordWrap = false
				});
				return;
			}
			// Scales the fitted rect about its centre. With rect 800x400 and sizeK 0.5, this draws
			// 400x200 at an offset of (200, 100).
			float width = rect.width * sizeK;
			float h = rect.height * sizeK;
			Rect newRect = new Rect(rect.x + (rect.width - width) / 2, rect.y + (rect.height - h) / 2, width, h);
			GUI.DrawTexture(newRect, img);
			if (IsRewaredShow) {
				// The strip sits at the bottom of the screen, and the two flexible spaces centre
				// the label and the icon in it.
				GUILayout.BeginArea(new Rect(0, Screen.height - height, Screen.width, height));
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				// The label text follows the system language, with English for any language not
				// listed.
				var str = "INSTALL AND GET";
				if (Application.systemLanguage == SystemLanguage.Russian) {
					str = "УСТАНОВИ И ПОЛУЧИ";
				}
				if (Application.systemLanguage == SystemLanguage.French) {
					str = "INSTALLEZ ET RECEVEZ";
				}
				if (Application.systemLanguage == SystemLanguage.German) {
					str = "INSTALLIEREN UND ERHALTEN";
				}
				if (Application.systemLanguage == SystemLanguage.Spanish) {
					str = "INSTALAR Y OBTENGA";
				}
				if (Application.systemLanguage == SystemLanguage.Italian) {
					str = "INSTALLIERE LA E OTTENERE";
				}
				if (Application.systemLanguage == SystemLanguage.Korean) {
					str = "설치 및 얻";
				}
				if (Application.systemLanguage == SystemLanguage.Chinese) {
					str = "安装并获得";
				}
				GUILayout.Label(str + " " + SGCenter.Client.MyRewardAmount.ToString(), new GUIStyle() {
					fontSize = (int)(height * 0.8f),
					normal = new GUIStyleState() {
						textColor = showingPromo.rewardLabelColor
					},
					alignment = TextAnchor.UpperCenter,
					stretchWidth = true,
					wordWrap = false
				});
				GUILayout.Space(height * 0.2f);
				// The icon is a square as tall as the strip, placed after a gap of 20% of that
				// height.
				var rect2 = GUILayoutUtility.GetRect(height, height);
				GUI.DrawTexture(rect2, myRewardIcon, ScaleMode.ScaleToFit);
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
				GUILayout.EndArea();
			}
		}

#endregion

#region Hooks

		/// <summary>
		/// Both hooks use instance directly, so Awake must already have run; only StartCallback
		/// also reloads the reward icon.
		/// </summary>
		internal static void StartCallback() {
			instance.needUpdateOffers = true;
			instance.needUpdateRewards = true;
			instance.needUpdateMyIcon = true;
		}

		internal static void CheckCallback() {
			instance.needUpdateOffers = true;
			instance.needUpdateRewards = true;
		}

#endregion

#region Coroutines

		/// <summary>
		/// Tries the download up to five times, waiting 3 s after each error; if every try fails,
		/// the icon stays null and the reward strip is hidden.
		/// </summary>
		IEnumerator UpdateMyRewardIconCoroutine() {
			if (string.IsNullOrEmpty(SGCenter.Client.MyRewardUrl)) {
				yield break;
			}
			WWW www = null;
			for(int trying = 0; trying < 5; trying++) {
				www = new WWW(SGCenter.Client.MyRewardUrl);
				yield return www;
				if (string.IsNullOrEmpty(www.error) == false) {
					yield return new WaitForSeconds(3);
					continue;
				}
				break;
			}
			if (string.IsNullOrEmpty(www.error) == false) {
				Debug.LogError("Failed to load reward icon");
				myRewardIcon = null;
				yield break;
			}
			myRewardIcon = new Texture2D(1, 1);
			www.LoadImageIntoTexture(myRewardIcon);
			yield break;
		}

		IEnumerator UpdateOffersCoroutine() {
			// Clearing first makes IsPromoReady false until the first offer finishes. Offers are
			// then added one at a time, so a promo can be shown before all of them have loaded.
			offers.Clear();
			if (SGCenter.Client.Offers.Count() > 0) {
				Debug.Log(string.Format("SGPromo got {0} offers", SGCenter.Client.Offers.Count()));
			}
			foreach (var offer in SGCenter.Client.Offers) {
				// Each offer gets up to three attempts, 5 s apart, to load both images, and is dropped
				// after the third.
				for(int trying = 0; trying < 3; trying++) {
					// A new PromoOffer is built on each attempt, so a failed attempt's textures
					// are not reused.
					var poffer = new PromoOffer(offer);
					var landWWW = new WWW(poffer.landscapeImageUrl);
					yield return landWWW;
					landWWW.LoadImageIntoTexture(poffer.landscapeImage);
					var portWWW = new WWW(poffer.portraitImageUrl);
					yield return portWWW;
					portWWW.LoadImageIntoTexture(poffer.portraitImage);
					if (string.IsNullOrEmpty(landWWW.error) && string.IsNullOrEmpty(portWWW.error)) {
						offers.Add(poffer);
						break;
					}
					yield return new WaitForSeconds(5);
				}
			}
		}
			
		ScreenOrientation GetDeviceOrientation()
		{
			return Screen.orientation;
		}


		/// <summary>
		/// Stopping by name before starting by name leaves only one offer reload running; a new
		/// request restarts it from an empty list.
		/// </summary>
		void FixedUpdate() {
			if (needUpdateOffers) {
				needUpdateOffers = false;
				StopCoroutine("UpdateOffersCoroutine");
				StartCoroutine("UpdateOffersCoroutine");
			}
			if (needUpdateMyIcon) {
				needUpdateMyIcon = false;
				StartCoroutine(UpdateMyRewardIconCoroutine());
			}
			if (needUpdateRewards) {
				needUpdateRewards = false;
				var rewardsCount = SGCenter.Client.Rewards.Count();
				if (rewardsCount > 0) {
					Debug.Log(string.Format("User got {0} rewards", rewardsCount));
					if (OnRewardReceived != null) {
						OnRewardReceived(SGCenter.Client.Rewards);
					}
				}
			}
		}

#endregion

#region Hide and touch processing

		/// <summary>
		/// Ignored when nothing is shown or a report is already pending. The offer leaves the list
		/// at once, so it cannot be picked again; the banner stays on screen until the server
		/// replies.
		/// </summary>
		void HideBanner(bool result) {
			if (IsShowingBanner == false) {
				return;
			}
			if (loading) {
				return;
			}
			loading = true;
			offers.Remove(showingPromo);
			// The reply handler ignores its arguments. Whatever the outcome, it clears the banner,
			// queues the app link only on an install click, and reports Clicked or Showed.
			SGCenter.Client.Offer(showingPromo.id, result, (e, msg) => {
				if (result) {
					needOpenUrl = showingPromo.applicationLink;
				}
				showingPromo = null;
				if (callback != null) {
					callback(result ? PromoStatusEnum.Clicked : PromoStatusEnum.Showed);
				}
			});
		}

		/// <summary>
		/// Any tap on a shown banner hides it: a tap inside the close button reports it as shown,
		/// and any other tap reports it as clicked.
		/// </summary>
		void Click(Vector2 position) {
			if (IsShowingBanner == false) {
				return;
			}
			var rect = showingPromo.GetCloseButtonRectUV(GetDeviceOrientation());
			// The close button rect comes as fractions of the banner. With banner (0,100,800,400)
			// and fractions (0.9,0,0.1,0.1), it becomes (720,100,80,40).
			Rect closeRect = new Rect(bannerRect.x + bannerRect.width * rect.x, bannerRect.y + bannerRect.height * rect.y, bannerRect.width * rect.width, bannerRect.height * rect.height);
			// Touch y counts up from the bottom of the screen and GUI y counts down from the top,
			// so y is flipped before the test.
			if (closeRect.Contains(new Vector2(position.x, Screen.height - position.y))) {
				HideBanner(false);
			} else {
				HideBanner(true);
			}
		}

		/// <summary>
		/// Back-ease-out: t is elapsed time, b the start value, c the change and d the duration. It
		/// returns b at t=0 and b+c at t=d, overshooting in between; with b=0, c=1, d=0.5 and
		/// t=0.25 it gives about 1.088.
		/// </summary>
		public static double BackEaseOut(
			double t, 
			double b, 
			double c, 
			double d 
		)
		{
			t = t / d - 1;
			return c * (t * t * (2.70158 * t + 1.70158) + 1) + b;
		}

		void Update() {
			// Elapsed time is clamped to [0, 0.5], so sizeK grows from 0 to 1 with an overshoot
			// over half a second and then stays at 1. It is set here every frame.
			sizeK = (float)BackEaseOut(Mathf.Clamp(Time.time - startTime, 0, 0.5f), 0, 1, 0.5);
			
			if (!string.IsNullOrEmpty(needOpenUrl)) {
				Application.OpenURL(needOpenUrl);
				needOpenUrl = null;
			}
			foreach (var touch in Input.touches) {
				if (touch.phase != TouchPhase.Ended) continue;
				Click(touch.position);
			}
		}

#endregion
	}
}

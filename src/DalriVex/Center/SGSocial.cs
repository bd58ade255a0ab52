/*
 * Builds share-dialog URLs for Twitter, Facebook and VK from escaped message, link and image
 * values, and opens them with Application.OpenURL.
 */
using UnityEngine;
using DalriVex.Center;
using DalriVex.Center.Client;
using DalriVex.Center.Client.Response;

namespace DalriVex.Center {
	public class SGSocial : MonoBehaviour {

		public static void SimpleShareTwitter(string messageText, string link) {
			string url = "https://twitter.com/intent/tweet?text=";
			url += WWW.EscapeURL(messageText);
			url += "&url=" + WWW.EscapeURL(link);
			Application.OpenURL(url);
		}

		public static void SimpleShareFacebook(string appId, string messageText, string img, string link) {
			// {0} appears twice, so the escaped link is used as both link and redirect_uri; appId
			// is concatenated without escaping.
			string url = "https://m.facebook.com/dialog/feed?app_id=" + appId + "&link={0}&redirect_uri={0}&description={1}&picture={2}";
			url = string.Format(url, WWW.EscapeURL(link), WWW.EscapeURL(messageText), WWW.EscapeURL(img));
			Application.OpenURL(url);
		}

		public static void SimpleShareVkontakte(string messageText, string img, string link) {
			string url = "http://vk.com/share.php?url=";
			url += WWW.EscapeURL(link);
			url += "&image=" + WWW.EscapeURL(img);
			url += "&description=" + WWW.EscapeURL(messageText);
			Application.OpenURL(url);
		}

		void Start() {

		}

		void Update() {

		}
	}
}

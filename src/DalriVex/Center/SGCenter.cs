using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections.Generic;
using System.Linq;
using System;
using Prime31;
using GameAnalyticsSDK;
using System.Runtime.InteropServices;
using DalriVex.Center.Client;
using System.Security.Cryptography;
using System.Text;

namespace DalriVex.Center
{
	public class PromoOffer
	{
		public string applicationLink;
		public bool rewarded;		
		public string landscapeImageUrl;
		public string portraitImageUrl;
		public Texture2D landscapeImage;
		public Texture2D portraitImage;
		public Rect landscapeCloseButtonCoords;
		public Rect portraitCloseButtonCoords;
		public Color bgColor;
		public Color rewardLabelColor;
		public long id;

		public PromoOffer(DalriVex.Center.Client.Response.Offer offer)
		{
			id = offer.id;
			this.applicationLink = offer.applicationLink;			
			this.rewarded = offer.rewarded;			
			this.landscapeImageUrl = offer.landscapeImage;
			this.portraitImageUrl = offer.portraitImage;

			this.landscapeImage = new Texture2D (1, 1);
			this.portraitImage = new Texture2D (1, 1);

			var landscapeRectStrings = offer.landscapeCloseButtonCoords.Split (',');
			var portraitRectStrings = offer.portraitCloseButtonCoords.Split (',');

			this.landscapeCloseButtonCoords = new Rect (Int32.Parse (landscapeRectStrings[0]), Int32.Parse (landscapeRectStrings[1]), Int32.Parse (landscapeRectStrings[2]), Int32.Parse (landscapeRectStrings[3]));
			this.portraitCloseButtonCoords = new Rect (Int32.Parse (portraitRectStrings[0]), Int32.Parse (portraitRectStrings[1]), Int32.Parse (portraitRectStrings[2]), Int32.Parse (portraitRectStrings[3]));

			var bgColorArray = offer.bgColor.Split (',');
			var rewardLabelColorArray = offer.rewardLabelColor.Split (',');

			this.bgColor = new Color32 (Byte.Parse (bgColorArray[0]), Byte.Parse (bgColorArray[1]), Byte.Parse (bgColorArray[2]), bgColorArray.Length > 3 ? Byte.Parse (bgColorArray[3]) : (byte)255);
			this.rewardLabelColor = new Color32 (Byte.Parse (rewardLabelColorArray[0]), Byte.Parse (rewardLabelColorArray[1]), Byte.Parse (rewardLabelColorArray[2]), rewardLabelColorArray.Length > 3 ? Byte.Parse (rewardLabelColorArray[3]) : (byte)255);
		}

		public Rect GetCloseButtonRectUV(ScreenOrientation orientation)
		{
			Texture2D img = this.landscapeImage;

			var coords = this.landscapeCloseButtonCoords;

			if (orientation == ScreenOrientation.Portrait || orientation == ScreenOrientation.PortraitUpsideDown)
			{
				img = this.portraitImage;
				coords = this.portraitCloseButtonCoords;
			}

			return new Rect (coords.x / img.width, coords.y / img.height, coords.width / img.width, coords.height / img.height);
		}
	}

	public static class SGExtensions
	{
		/// <summary>
		/// Removes the last portion of playstore bundle id
		/// Example: com.mygame.gems01 becomes com.mygame
		/// </summary>
		/// <returns>A string that contains everyting but the last portion of a playstore bundle ID, so we have product groups</returns>
		/// <param name="product">Product we're going to get the group from.</param>
		public static string GetGroup(this IAPProduct product)
		{
			var parts = product.productId.Split('.');
			return String.Join(".", parts.Take(parts.Length-1).ToArray());
		}
	}

	public class SGAds : MonoBehaviour
	{
		void Awake()
		{
			//Initialize the Ads service:
			if (Advertisement.isSupported)
			{ //If the current system supports video
				Advertisement.Initialize(Application.platform == RuntimePlatform.IPhonePlayer ? SGCenter.instance.adsSettings.ios.unityAdsId : SGCenter.instance.adsSettings.android.unityAdsId, Debug.isDebugBuild);
			}
			else
			{
				Debug.LogWarning("Unity Ads isn't supported on this platform");
			}
		}

		public static bool IsVideoReady(bool rewarded = false)
		{
			return Advertisement.IsReady(rewarded ? "rewardedVideo" : null);
		}
		public delegate void DVideoResult(ShowResult result);
		public static void ShowVideo(bool rewarded = false, DVideoResult callback = null)
		{
			if (Advertisement.isShowing) return;
			Advertisement.Show(rewarded ? "rewardedVideo" : null, new ShowOptions
			{
				resultCallback = result =>
				{
					if (rewarded) SGAnalytics.NewDesignEvent("SGAds:RewardedVideo:" + result.ToString());
					else SGAnalytics.NewDesignEvent("SGAds:Video:" + result.ToString());
					if (callback != null) callback(result);
				}
			});
		}

		public static bool IsVideoShowing
		{
			get
			{
				return Advertisement.isShowing;
			}
		}
	}

	public class SGAnalytics : MonoBehaviour
	{
		static SGAnalytics instance;

		List<string> sentErrors;

		List<LogRecord> dataToSend;

		bool gaEnabled;
		bool flurryEnabled;

		void Awake()
		{
			instance = this;

			GameAnalytics.SettingsGA.UpdateGameKey(0, SGCenter.instance.analyticsSettings.ios.gaKey);
			GameAnalytics.SettingsGA.UpdateGameKey(1, SGCenter.instance.analyticsSettings.android.gaKey);

			GameAnalytics.SettingsGA.UpdateSecretKey(0, SGCenter.instance.analyticsSettings.ios.gaSecret);
			GameAnalytics.SettingsGA.UpdateSecretKey(1, SGCenter.instance.analyticsSettings.android.gaSecret);

			GameAnalytics.SettingsGA.Build = new string[] { Bundle.version, Bundle.version };

			GameAnalytics.SettingsGA.InfoLogEditor = false;
			GameAnalytics.SettingsGA.InfoLogBuild = false;

			GameAnalytics.SettingsGA.SubmitErrors = true;
			GameAnalytics.SettingsGA.SubmitFpsAverage = SGCenter.instance.analyticsSettings.submitAverageFps;
			GameAnalytics.SettingsGA.SubmitFpsCritical = SGCenter.instance.analyticsSettings.submitCriticalFps;
			GameAnalytics.SettingsGA.FpsCriticalThreshold = SGCenter.instance.analyticsSettings.criticalFpsThreshold;

			GameAnalytics.SettingsGA.ResourceItemTypes = SGCenter.instance.analyticsSettings.resourceTypes.toList<string>();
			GameAnalytics.SettingsGA.ResourceCurrencies = SGCenter.instance.analyticsSettings.resourceCurrencies.toList<string>();

			//If the appi key is either empty or the platform doesn't correspond to iOS/Android, it won't be turned on:

			if ((SGCenter.instance.analyticsSettings.ios.gaKey.Length > 0 && Application.platform == RuntimePlatform.IPhonePlayer) || (SGCenter.instance.analyticsSettings.android.gaKey.Length > 0 && Application.platform == RuntimePlatform.Android))
			{
				this.gameObject.AddComponent<GameAnalytics> ();
				this.gaEnabled = true;
			}

			if (SGCenter.instance.analyticsSettings.android.flurryKey.Length > 0)
			{
				#if UNITY_ANDROID
				Analytics.FlurryAndroid.Init(SGCenter.instance.analyticsSettings.android.flurryKey);
				Analytics.FlurryAndroid.OnStartSession ();
				Analytics.FlurryAndroid.SetVersionName (Bundle.version);
				flurryEnabled = true;
				#endif
			}
			dataToSend = new List<LogRecord>();
			sentErrors = new List<string>();
		}

		public static void NewBusinessEventGooglePlay(IAPProduct product, string receipt, string signature, string zone = "default")
		{
			if (instance != null && instance.gaEnabled)
			{
				GA_Business.NewEventGooglePlay(product.currencyCode, (int)(product.price*100), product.GetGroup(), product.productId, zone, receipt, signature);
			}
			SGCenter.Payment(product, zone);
		}

		public static void NewBusinessEvent(IAPProduct product, string zone = "default")
		{
			if (instance != null && instance.gaEnabled)
			{
				GA_Business.NewEvent(product.currencyCode, (int)(product.price*100), product.GetGroup(), product.productId, zone);
			}
			SGCenter.Payment(product, zone);
		}

		public static void NewDesignEvent(string eventName, float eventValue)
		{
			if (instance != null && instance.gaEnabled)
			{
				GA_Design.NewEvent(eventName, eventValue);
			}
		}

		public static void NewDesignEvent(string eventName)
		{
			if (instance != null && instance.gaEnabled)
			{
				GA_Design.NewEvent(eventName);
			}
		}


		public static void NewProgressionEvent(GA_Progression.GAProgressionStatus progressionStatus, string progression01)
		{
			if (instance != null && instance.gaEnabled)
			{
				GA_Progression.NewEvent(progressionStatus, progression01);
			}
		}

		public static void NewProgressionEvent(GA_Progression.GAProgressionStatus progressionStatus, string progression01, string progression02)
		{
			if (instance != null && instance.gaEnabled)
			{
				GA_Progression.NewEvent(progressionStatus, progression01, progression02);
			}
		}

		public static void NewProgressionEvent(GA_Progression.GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03)
		{
			if (instance != null && instance.gaEnabled)
			{
				GA_Progression.NewEvent(progressionStatus, progression01, progression02, progression03);
			}
		}

		public static void NewProgressionEvent(GA_Progression.GAProgressionStatus progressionStatus, string progression01, int score)
		{
			if (instance != null && instance.gaEnabled)
			{
				GA_Progression.NewEvent(progressionStatus, progression01, score);
			}
		}
		
		public static void NewProgressionEvent(GA_Progression.GAProgressionStatus progressionStatus, string progression01, string progression02, int score)
		{
			if (instance != null && instance.gaEnabled)
			{
				GA_Progression.NewEvent(progressionStatus, progression01, progression02, score);
			}
		}
		
		public static void NewProgressionEvent(GA_Progression.GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score)
		{
			if (instance != null && instance.gaEnabled)
			{
				GA_Progression.NewEvent(progressionStatus, progression01, progression02, progression03, score);
			}
		}
		
		public static void NewResourceEvent(GA_Resource.GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
		{
			if (instance != null && instance.gaEnabled)
			{
				GA_Resource.NewEvent(flowType, currency, amount, itemType, itemId);
			}
		}
		
		public static void NewErrorEvent(GA_Error.GAErrorSeverity severity, string message)
		{
			if (instance != null && instance.gaEnabled)
			{
				GA_Error.NewEvent(severity, message);
			}
		}

		private GA_Error.GAErrorSeverity LogTypeToGaError (LogType type)
		{
			switch (type)
			{
			case LogType.Assert:
				return GA_Error.GAErrorSeverity.GAErrorSeverityDebug;
			case LogType.Error:
				return GA_Error.GAErrorSeverity.GAErrorSeverityError;
			case LogType.Exception:
				return GA_Error.GAErrorSeverity.GAErrorSeverityError;
			case LogType.Log:
				return GA_Error.GAErrorSeverity.GAErrorSeverityInfo;
			case LogType.Warning:
				return GA_Error.GAErrorSeverity.GAErrorSeverityWarning;
			default:
				return GA_Error.GAErrorSeverity.GAErrorSeverityDebug;
			}
		}

		void OnEnable()
		{
			Application.RegisterLogCallback(HandleLog);
		}
		void OnDisable()
		{
			Application.RegisterLogCallback(null);
		}				

		void HandleLog(string logString, string stackTrace, LogType type)
		{
			if (instance == null || !instance.gaEnabled)
				return;

			var severity = LogTypeToGaError(type);
			if ((int)severity >= (int)SGCenter.instance.analyticsSettings.verbosityLevel)
			{
				if (string.IsNullOrEmpty(stackTrace))
					stackTrace = StackTraceUtility.ExtractStackTrace();
				if (!sentErrors.Contains(stackTrace))
				{
					sentErrors.Add(stackTrace);
					if (sentErrors.Count > 1000)
					{
						//. remove oldest
						sentErrors.RemoveAt(0);
					}
					
					dataToSend.Add(new LogRecord(logString, stackTrace, severity, DateTime.Now));
				}
			}
		}
		
		void Update()
		{
			foreach (var log in dataToSend)
			{			
				if (instance.gaEnabled)
				{
					GameAnalytics.NewErrorEvent(log.type, log.message + "\r\n" + log.stack);
				}
			}
			
			dataToSend.Clear();
		}


	}
	
	public class SGCenter : MonoBehaviour 
	{
		[Serializable]
		public class SGCenterSettings
		{
			
			public string appKey;
			public bool enableCrossPromo = true;
		}

		[Serializable]
		public class StoreServicesSettings
		{
			public bool autoConnect = true;
		}

		[Serializable]
		public class AnalyticsSettings
		{
			[Serializable]
			public struct AnalyticsCredentials
			{
				public string flurryKey;
				public string gaKey;
				public string gaSecret;
			}

			public enum VerbosityLevel
			{
				Debug = 1,
				Info = 2,
				Warning = 3,
				Error = 4,
				Critical = 5
			}

			public AnalyticsCredentials android;
			public AnalyticsCredentials ios;
			public VerbosityLevel verbosityLevel = VerbosityLevel.Error;

			public bool submitAverageFps = true;
			public bool submitCriticalFps = true;
			public int criticalFpsThreshold = 20;	

			public string[] resourceTypes;
			public string[] resourceCurrencies;

		}
	
		[Serializable]
		public class IapSettings
		{
			[Serializable]
			public struct IAPAndroidSettings
			{
				public string bundleName;				
				public string publicKey;
			}
			
			[Serializable]
			public struct IAPiOsSettings
			{
				public string bundleName;
			}
					
			public IAPAndroidSettings android;
			public IAPiOsSettings ios;
			
			public string[] products;
			
		}

		[Serializable]
		public class AdsSettings
		{
			[Serializable]
			public struct AdsAndroidSettings
			{
				public string unityAdsId;
			}
			
			[Serializable]
			public struct AdsiOsSettings
			{
				public string unityAdsId;
			}
					
			public AdsAndroidSettings android;
			public AdsiOsSettings ios;
		}
		
		internal static SGCenter instance;

		public bool enableGameServices;
		public bool enableAnalytics;
		public bool enableIap;
		public bool enableAds;

		string userId;

		DalriVex.Center.Client.Client sgCenterClient;

		public SGCenterSettings sgCenterSettings = new SGCenterSettings();
		public StoreServicesSettings storeServicesSettings = new StoreServicesSettings();
		public AnalyticsSettings analyticsSettings = new AnalyticsSettings();
		public IapSettings iapSettings = new IapSettings();
		public AdsSettings adsSettings = new AdsSettings();

		public static bool Initialized  
		{
			get
			{
				return instance != null;
			} 
		}

		public static DalriVex.Center.Client.Client Client 
		{
			get 
			{ 
				return instance.sgCenterClient;
			}
		}

		#region Pause events

		void OnApplicationPause(bool pauseStatus)
		{ 
			if (!pauseStatus)
			{
				if(Time.time - lastCheck > 5)
				{
					lastCheck = -9999;
				}
			}
		}						

		#endregion

		void Awake()
		{
			if (instance != null)
			{
				Destroy(gameObject);
				return;
			}

			instance = this;		
			userId = GetUserId();

			DontDestroyOnLoad(gameObject);

			if (enableGameServices)
			{
				gameObject.AddComponent("SGStoreGameServices");
			}
			
			if (enableAnalytics)
			{
				gameObject.AddComponent("SGAnalytics");
			}

			if (enableIap)
			{
				gameObject.AddComponent("SGIAP");
			}

			if (enableAds)
			{
				gameObject.AddComponent("SGAds");
			}

			if (sgCenterSettings.enableCrossPromo)
			{
				gameObject.AddComponent("SGPromo");
			}

			sgCenterClient = new DalriVex.Center.Client.Client (instance.sgCenterSettings.appKey, userId, DalriVex.Center.Client.Platform.Android, Debug.isDebugBuild);
		}

		void Start()
		{			
			sgCenterClient.Start (StartResult);
		}

		void StartResult(int error, string message)
		{
			if (error != 0)
			{
				Debug.LogWarning ("Couldn't initialize SGCenter. " + message);
				return;
			}
			else
			{
				Debug.Log ("SGCenter successfully initialized " + (sgCenterClient.Test ? "[AS TEST BUILD]" : string.Empty));
				Debug.Log ("SGCenter device_id: " + userId);
			}

			//Initialize SGPromo if enableCrossPromo is enabled:
			if (sgCenterSettings.enableCrossPromo)
			{
				SGPromo.StartCallback ();
			}
		}
		
		
		public static void Payment(IAPProduct product, string zone)
		{
			instance.sgCenterClient.Payment (product.GetGroup(), product.productId, product.price, product.currencyCode, zone);
		}
		
		void CheckResult(int error, string message)
		{
			if (error != 0)
			{
				Debug.LogWarning ("SGCenter check fail. " + message);
			}
			else
			{
				if (sgCenterSettings.enableCrossPromo)
				{
					SGPromo.CheckCallback ();
				}
			}
		}

		float lastCheck;

		void FixedUpdate()
		{		
			if (!sgCenterClient.StartSent)
			{
				if(Time.time - lastCheck > 10)
				{
					lastCheck = Time.time;
					sgCenterClient.Start (StartResult);
				}
			}
			
			// when our start message was send and we have no offers for 1 minute (maybe there aren't any offers yet, and we should check)
			if (sgCenterClient.StartSent && sgCenterClient.Offers.Count() == 0 && Time.time - lastCheck > 60)
			{
				lastCheck = Time.time;
				sgCenterClient.Check (CheckResult);
			}
		}
		
		#region Id and tokens

		public static string GetAdvertisingIDAndroid()
		{
			string aId = string.Empty;
			try
			{
				AndroidJavaClass up = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
				AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject> ("currentActivity");
				AndroidJavaClass client = new AndroidJavaClass ("com.google.android.gms.ads.identifier.AdvertisingIdClient");
				AndroidJavaObject adInfo = client.CallStatic<AndroidJavaObject> ("getAdvertisingIdInfo", currentActivity);
				if (!adInfo.Call<bool> ("isLimitAdTrackingEnabled"))
				{
					aId = adInfo.Call<string> ("getId").ToString ();
				}
			}
			catch (Exception)
			{

			}
			return aId;
		}

	    public static string GetUserId()
	    {
	        string result = "";

			if (String.IsNullOrEmpty (result))
			{	
				string rawId = SystemInfo.deviceUniqueIdentifier;	
			
				using (MD5 md5Hash = MD5.Create()) {
					byte[] hashed = md5Hash.ComputeHash (Encoding.Default.GetBytes (rawId));
					result = new Guid (hashed).ToString ();
				}	
			}
						
			return result;
	    }

		#endregion		
	}
}

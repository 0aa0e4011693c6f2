using UnityEngine;
using System.Collections.Generic;
using lannebex.domain;
using Fabric.Answers;
using Firebase.RemoteConfig;



using GoogleMobileAds.Api;
using GoogleMobileAds.Api.Mediation.Vungle;


using UnityEngine.SceneManagement;


public class ADsManager : MonoBehaviour
{
	public static string TEST_AD_UNIT_ID = "YOUR_TEST_AD_UNIT_ID";
   
	public GameObject dialog;

	private InterstitialAd _InterstitialHighest;
	private InterstitialAd _InterstitialHigh;
	private InterstitialAd _InterstitialLow;

	bool isHighestInterstitialLoaded;
	bool isHighInterstitialLoaded;
	bool isLowInterstitialLoaded;
  
	bool isRequestInProgress;

	private bool isInterstitialClosed;
	// Set by the SDK's failure callbacks, which may come on another thread; Update requests the
	// next tier on the main thread.
	private bool isHighestInterstitialFailed;
	private bool isHighInterstitialFailed;
    



	private  void Start()
	{
		
		#if UNITY_ANDROID
			string appId = "YOUR_ANDROID_ADMOB_APP_ID";
		#elif UNITY_IPHONE
			string appId = "YOUR_IOS_ADMOB_APP_ID";
		#else
			string appId = "unexpected_platform";
		#endif

		// Initialize the Google Mobile Ads SDK.
		MobileAds.Initialize(appId);
	}

	private void Update()
	{
		// TIMETRAP. Closing remark of AD.
		if (isInterstitialClosed)
		{
			// Reset flag.
			isInterstitialClosed = false;

			Debug.Log("TIMETRAP ADsManager : Invoke onCloseAction callback");
			AppController.Instance.helperCallbackLoadLevel();
			CleanUpInterstitialAd();
		}

		if (isHighestInterstitialFailed)
		{
			isHighestInterstitialFailed = false;
			RequestInterstitialHighAd();
		}

		if (isHighInterstitialFailed)
		{
			isHighInterstitialFailed = false;
			RequestInterstitialLowAd();
		}
        

	}

	private void OnDisable()
	{
		//TIMETRAP. To free memory when switch level. Otherwise ADs will destroy by Garbage collector after some time.
		CleanUpInterstitialAd();
	}
    
	void CleanUpInterstitialAd()
	{
		if (_InterstitialHighest != null)
		{
			_InterstitialHighest.Destroy();
			_InterstitialHighest = null;
			isHighestInterstitialLoaded = false;
		}

		if (_InterstitialHigh != null)
		{
			_InterstitialHigh.Destroy();
			_InterstitialHigh = null;
			isHighInterstitialLoaded = false;
		}

		if (_InterstitialLow != null)
		{
			_InterstitialLow.Destroy();
			_InterstitialLow = null;
			isLowInterstitialLoaded = false;
		}
	}

	public void RequestInterstitialHighestAd()
	{
		int maxScenesBetweenAds;
		if (!int.TryParse(AppController.Instance.TAGsManager.getTAGsValue(TAGsManager.feature_ScenesBetweenADs), out maxScenesBetweenAds))
		{
			// default value
			maxScenesBetweenAds = 1;
		}

		Debug.Log("TIMETRAP DEBUG: maxScenesBetweenAds = " + maxScenesBetweenAds);

		if (AppController.Instance.ScenesPlayedFromLastAD < maxScenesBetweenAds)
		{
			Debug.Log("TIMETRAP ADsManager : NortevikShowInterstitial : ScenesPlayedFromLastAD < maxScenesBetweenAds");
			
			return;
		}

		string adUnitId = "YOUR_HIGHEST_INTERSTITIAL_AD_UNIT_ID";

		if (UnityEngine.Debug.isDebugBuild)
		{
			adUnitId = TEST_AD_UNIT_ID;
		}
		if (adUnitId.Equals(string.Empty))
		{
			NortevikUtils.NortevikDebugError("TIMETRAP ADsManager : RequestInterstitialAd | adUnitId is empty");
			return;
		}

		
		Debug.Log("TIMETRAP ADsManager : RequestHighInterstitialAd with ID - " + adUnitId);

		// Clean up interstitial before using it
		CleanUpInterstitialAd();		

		// Init request
		AdRequest.Builder builder = new GoogleMobileAds.Api.AdRequest.Builder();

		// Add test devices
		AddTestDevices(builder, AppController.Instance.TAGsManager.getTAGsValue(TAGsManager.feature_ADsTestDeviceIDs));

		// Add keywords
		AddKeywords(builder, AppController.Instance.TAGsManager.getTAGsValue(TAGsManager.feature_AdMobKeywords));



		// Build request
		AdRequest request = builder
			.Build();

		// Create an interstitial.
		this._InterstitialHighest = new InterstitialAd(adUnitId);

		// Register for ad events.
		this._InterstitialHighest.OnAdLoaded += HandleInterstitialHighestLoaded;
		this._InterstitialHighest.OnAdFailedToLoad += HandleInterstitialHighestFailedToLoad;
		this._InterstitialHighest.OnAdOpening += HandleInterstitialOpened;
		this._InterstitialHighest.OnAdClosed += HandleInterstitialClosed;
		this._InterstitialHighest.OnAdLeavingApplication += HandleInterstitialLeftApplication;

		// Load the request.
		_InterstitialHighest.LoadAd(request);

		// Log request event to Answers.
		string eventName = "Request InterstitialHighestAd";
		// Build properties.
		Dictionary<string, object> properties = new Dictionary<string, object>();
		properties.Add("AdUnitID", adUnitId);
		properties.Add("LocationName", SceneManager.GetActiveScene().name);
		properties.Add("LocationIndex", SceneManager.GetActiveScene().buildIndex);
		Answers.LogCustom(eventName, properties);
	}

	public void RequestInterstitialHighAd()
	{
		int maxScenesBetweenAds;
		if (!int.TryParse(AppController.Instance.TAGsManager.getTAGsValue(TAGsManager.feature_ScenesBetweenADs), out maxScenesBetweenAds))
		{
			// default value
			maxScenesBetweenAds = 1;
		}

		Debug.Log("TIMETRAP DEBUG: maxScenesBetweenAds = " + maxScenesBetweenAds);

		if (AppController.Instance.ScenesPlayedFromLastAD < maxScenesBetweenAds)
		{
			Debug.Log("TIMETRAP ADsManager : NortevikShowInterstitial : ScenesPlayedFromLastAD < maxScenesBetweenAds");
			return;
		}

		// Check pack BETA. If beta then use test banner.
		string adUnitId = AppController.Instance.TAGsManager.getTAGsValue(TAGsManager.feature_AdmobAndroidHighID);
		if (AppController.Instance.OpenAllLevels)
		{
			adUnitId = TEST_AD_UNIT_ID;
		}

		if (adUnitId.Equals(string.Empty))
		{
			NortevikUtils.NortevikDebugError("TIMETRAP ADsManager : RequestInterstitialAd | adUnitId is empty");
			return;
		}

		
		Debug.Log("TIMETRAP ADsManager : RequestHighInterstitialAd with ID - " + adUnitId);

		// Clean up interstitial before using it
		CleanUpInterstitialAd();		

		// Init request
		AdRequest.Builder builder = new GoogleMobileAds.Api.AdRequest.Builder();

		// Add test devices
		AddTestDevices(builder, AppController.Instance.TAGsManager.getTAGsValue(TAGsManager.feature_ADsTestDeviceIDs));

		// Add keywords
		AddKeywords(builder, AppController.Instance.TAGsManager.getTAGsValue(TAGsManager.feature_AdMobKeywords));



		// Build request
		AdRequest request = builder
			.Build();

		// Create an interstitial.
		this._InterstitialHigh = new InterstitialAd(adUnitId);

		// Register for ad events.
		this._InterstitialHigh.OnAdLoaded += HandleInterstitialHighLoaded;
		this._InterstitialHigh.OnAdFailedToLoad += HandleInterstitialHighFailedToLoad;
		this._InterstitialHigh.OnAdOpening += HandleInterstitialOpened;
		this._InterstitialHigh.OnAdClosed += HandleInterstitialClosed;
		this._InterstitialHigh.OnAdLeavingApplication += HandleInterstitialLeftApplication;

		// Load the request.
		_InterstitialHigh.LoadAd(request);

		// Log request event to Answers.
		string eventName = "Request InterstitialHighAd";
		// Build properties.
		Dictionary<string, object> properties = new Dictionary<string, object>();
		properties.Add("AdUnitID", adUnitId);
		properties.Add("LocationName", SceneManager.GetActiveScene().name);
		properties.Add("LocationIndex", SceneManager.GetActiveScene().buildIndex);
		Answers.LogCustom(eventName, properties);
	}

	public void RequestInterstitialLowAd()
	{
		// Check pack BETA. If beta then use test banner.
		string adUnitId = AppController.Instance.TAGsManager.getTAGsValue(TAGsManager.feature_AdmobAndroidID);
		if (AppController.Instance.OpenAllLevels)
		{
			adUnitId = TEST_AD_UNIT_ID;
		}

		if (adUnitId.Equals(string.Empty))
		{
			NortevikUtils.NortevikDebugError("TIMETRAP ADsManager : RequestInterstitialAd | adUnitId is empty");
			return;
		}

		
		Debug.Log("TIMETRAP ADsManager : RequestLowInterstitialAd with ID - " + adUnitId);

		// Clean up interstitial before using it
		CleanUpInterstitialAd();

		// Vungle settings.
		VungleInterstitialMediationExtras vungleExtras =  new VungleInterstitialMediationExtras();
		vungleExtras.SetAllPlacements(new []{"YOUR_VUNGLE_PLACEMENT_ID"});

		// Init request
		AdRequest.Builder builder = new GoogleMobileAds.Api.AdRequest.Builder();

		// Add test devices
		AddTestDevices(builder, AppController.Instance.TAGsManager.getTAGsValue(TAGsManager.feature_ADsTestDeviceIDs));

		// Add keywords
		AddKeywords(builder, AppController.Instance.TAGsManager.getTAGsValue(TAGsManager.feature_AdMobKeywords));



		// Build request
		AdRequest request = builder
			.AddMediationExtras(vungleExtras)
			.Build();
		
		// Create an interstitial.
		this._InterstitialLow = new InterstitialAd(adUnitId);

		// Register for ad events.
		this._InterstitialLow.OnAdLoaded += HandleInterstitialLoaded;
		this._InterstitialLow.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
		this._InterstitialLow.OnAdOpening += HandleInterstitialOpened;
		this._InterstitialLow.OnAdClosed += HandleInterstitialClosed;
		this._InterstitialLow.OnAdLeavingApplication += HandleInterstitialLeftApplication;

		// Load the request.
		_InterstitialLow.LoadAd(request);

		// Log request event to Answers.
		string eventName = "Request InterstitialLowAd";
		// Build properties.
		Dictionary<string, object> properties = new Dictionary<string, object>();
		properties.Add("AdUnitID", adUnitId);
		properties.Add("LocationName", SceneManager.GetActiveScene().name);
		properties.Add("LocationIndex", SceneManager.GetActiveScene().buildIndex);
		Answers.LogCustom(eventName, properties);
	}

	//Call if we need show Interstitial - callback will be called after passed the request and loaded or fail Ad with returned result
	//TIMETRAP. Return false if closing remark shows up without any ad then go to the callback. - return true if remark interstitial present.
	public bool NortevikShowInterstitial()
	{
        
		bool isAdsReady = true;

		if (AppController.Instance.nortevikPlayer.FeatureUnlockNoAds)
		{
			Debug.Log("TIMETRAP ADsManager : NortevikShowInterstitial : user has NoAds feature");
			isAdsReady =  false;
		}

		if (!(isHighInterstitialLoaded || isLowInterstitialLoaded || isHighestInterstitialLoaded))
		{
			Debug.Log("TIMETRAP ADsManager : NortevikShowInterstitial : no ads ready");
			isAdsReady =  false;
		}
		//TIMETRAPH. Fix bug of showing start dialog after finishing game.
		if (SceneManager.GetActiveScene().buildIndex == 32 && !PlayerPrefs.HasKey("isLastDialogShown"))
		{
			 isAdsReady = false;
		}

		if (isAdsReady)
		{
			Debug.Log("TIMETRAP ADsManager : NortevikShowInterstitial - show ads");

			// Reset ScenesPlayedFromLastAD
			AppController.Instance.ScenesPlayedFromLastAD = 0;

			try
			{
				if (isHighInterstitialLoaded)
				{
					this._InterstitialHigh.Show();
				}
				else if (isLowInterstitialLoaded)
				{
					this._InterstitialLow.Show();
				}
				else if (isHighestInterstitialLoaded)
				{
					this._InterstitialHighest.Show();
				}
			}
			catch (System.Exception ex)
			{
				isAdsReady = false;
				NortevikUtils.NortevikDebugError("TIMETRAP ADsManager : NortevikShowInterstitial | _Interstitial.Show exception: " + ex.Message);
			}
		}

		// TIMETRAP. Move to callback action if ads isn't ready.
		if (!isAdsReady)
		{
			Debug.Log("TIMETRAP ADsManager : NortevikShowInterstitial - Invoke onCloseAction callback");
			AppController.Instance.helperCallbackLoadLevel();
			return false;
		}

		return true;
	}

	void AddTestDevices(AdRequest.Builder builder, string tagString)
	{
		// split tagString by comma, whitespace or semicolon
		string[] devices = tagString.Split(new string[] { "," , ";", " "}, System.StringSplitOptions.RemoveEmptyEntries); 
		foreach (string device in devices)
		{
			NortevikUtils.NortevikDebugOut("TIMETRAP ADsManager : AddTestDevices - " + device);
			builder.AddTestDevice(device);
		}

		NortevikUtils.NortevikDebugOut("TIMETRAP ADsManager : builder.TestDevices count - " + builder.TestDevices.Count);
	}

	void AddKeywords(AdRequest.Builder builder, string tagString)
	{
		// split tagString by comma, whitespace or semicolon
		string[] keywords = tagString.Split(new string[] { "," , ";", " "}, System.StringSplitOptions.RemoveEmptyEntries); 
		foreach (string keyword in keywords)
		{
			builder.AddKeyword(keyword);
		}

		NortevikUtils.NortevikDebugOut("TIMETRAP ADsManager : builder.Keywords count - " + builder.Keywords.Count);
	}

	public void HandleInterstitialHighestLoaded(object sender, System.EventArgs args)
	{
		isHighestInterstitialLoaded = true;

		System.DateTime currentDateTime = System.DateTime.Now;
		Debug.Log("TIMETRAP ADsManager : Interstitial Highest was loaded at " + currentDateTime.ToLongDateString());
	}

	public void HandleInterstitialHighLoaded(object sender, System.EventArgs args)
	{
		isHighInterstitialLoaded = true;

		System.DateTime currentDateTime = System.DateTime.Now;
		Debug.Log("TIMETRAP ADsManager : Interstitial High was loaded at " + currentDateTime.ToLongDateString());
	}

	public void HandleInterstitialLoaded(object sender, System.EventArgs args)
	{
		isLowInterstitialLoaded = true;

		System.DateTime currentDateTime = System.DateTime.Now;
		Debug.Log("TIMETRAP ADsManager : Interstitial Low was loaded at " + currentDateTime.ToLongDateString());
	}

	public void HandleInterstitialHighestFailedToLoad(object sender, AdFailedToLoadEventArgs e)
	{
		Debug.Log("TIMETRAP ADsManager : Interstitial Highest failed Start");

		CleanUpInterstitialAd();

		isHighestInterstitialFailed = true;
		
		Debug.Log("TIMETRAP ADsManager : Interstitial Highest failed to load: \"" + e.Message + "\"");
	}

	public void HandleInterstitialHighFailedToLoad(object sender, AdFailedToLoadEventArgs e)
	{
		Debug.Log("TIMETRAP ADsManager : Interstitial High failed Start");

		CleanUpInterstitialAd();

		isHighInterstitialFailed = true;
		
		Debug.Log("TIMETRAP ADsManager : Interstitial High failed to load: \"" + e.Message + "\"");
	}

	public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs e)
	{
		CleanUpInterstitialAd();
		
		Debug.Log("TIMETRAP ADsManager : Interstitial Low failed to load: \"" + e.Message + "\"");
	}

	public void HandleInterstitialClosed(object sender, System.EventArgs args)
	{
		Debug.Log("TIMETRAP ADsManager : Interstitial was closed");

		isInterstitialClosed = true;
	}

	public void HandleInterstitialOpened(object sender, System.EventArgs args)
	{
		string openAdUnit = string.Empty;

		if (isHighInterstitialLoaded)
		{
			openAdUnit = "Interstitial High";
		}
		else if (isLowInterstitialLoaded)
		{
			openAdUnit = "Interstitial Low";
		}
		else if (isHighestInterstitialLoaded)
		{
			openAdUnit = "Interstitial Highest";
		}


        


		// Log open event to Answers.
		string eventName = "Open Interstitial";
		// Build properties.
		Dictionary<string, object> properties = new Dictionary<string, object>();
		properties.Add("AdUnit", openAdUnit);
		properties.Add("LocationName", SceneManager.GetActiveScene().name);
		properties.Add("LocationIndex", SceneManager.GetActiveScene().buildIndex);
		Answers.LogCustom(eventName, properties);
        

		Debug.Log("TIMETRAP ADsManager : HandleInterstitialOpened");

	}

	void HandleInterstitialClosing(object sender, System.EventArgs args)
	{
        
		Debug.Log("TIMETRAP ADsManager : HandleInterstitialClosing");
	}

	public void HandleInterstitialLeftApplication(object sender, System.EventArgs args)
	{
		
		// The ad stays until it is closed: HandleInterstitialClosed then loads the level on the
		// main thread.
		Debug.Log("TIMETRAP ADsManager : HandleInterstitialLeftApplication");
	}
}

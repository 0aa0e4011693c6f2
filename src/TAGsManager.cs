/*
 * Supplies string settings from Firebase Remote Config, falling back to a local table of defaults.
 * Start fills the defaults and checks Firebase dependencies asynchronously. If Firebase is
 * available, it registers the defaults, marks Firebase initialized and starts a fetch. When that
 * fetch task completes, the fetched values are activated and isConfigFetched is set. Update
 * refetches once the last fetch is old enough. getTAGsValue reads Remote Config as soon as
 * Firebase is initialized, even before a fetch completes, and reads the local table otherwise.
 * Both flags are written inside task continuations and read in Update and getTAGsValue.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Firebase;
using Firebase.RemoteConfig;
using lannebex.domain;
using UnityEngine;


public class TAGsManager :  MonoBehaviour {

        /// <summary>
        /// Key names for getTAGsValue. Some values differ from their field names:
        /// feature_HintTimeout is the key "HintTimeout".
        /// </summary>
        public static String TAGs_IS_LOADED = "TAGs_IS_LOADED";
        public static String iap_PreviewHintPackSize = "iap_PreviewHintPackSize";
        public static String feature_PreviewHint_InitialCount = "feature_PreviewHint_InitialCount";
        public static String feature_PreviewHint_DefaultRewards = "feature_PreviewHint_DefaultRewards";
        public static String feature_ScenesBetweenADs = "feature_ScenesBetweenADs";
        public static String feature_HintTimeout = "HintTimeout";
        public static String feature_ADsTestDeviceIDs = "ADsTestDeviceIDs";
        public static String feature_AdmobAndroidID = "AdmobAndroidID";
        public static String feature_AdmobAndroidHighID = "AdmobAndroidHighID";
        public static String feature_AdMobKeywords = "AdMobKeywords";
        public static String feature_ScenesBetweenRateDialog = "feature_ScenesBetweenRateDialog";
        public static String feature_RateURL = "feature_RateURL";
        public static String feature_PhotoHintGiftLevels = "feature_PhotoHintGiftLevels";
        public static String feature_PhotoHintGiftCount = "feature_PhotoHintGiftCount";
        public static String feature_TestID = "feature_TestID";
        public static String openAllScenes = "openAllScenes";

        public static string  promo_startPromoSessionCount = "promo_startPromoSessionCount";
    	public static string  promo_sessionsBetweenPromo = "promo_sessionsBetweenPromo";
    	public static string  promo_timeBetweenPromo = "promo_timeBetweenPromo";
        public static string  promo_applicationIDForPromo = "promo_applicationIDForPromo";

        /// <summary>
        /// Used both inside the pack's default value ("PreviewHint:10") and as the separate "Size"
        /// entry.
        /// </summary>
        public static int iap_PreviewHintPackDefaultSize = 10;
    
        /// <summary>
        /// Set only when the dependency check reports Available. getTAGsValue picks its source from
        /// this flag.
        /// </summary>
        private bool firebaseIsInitialized = false;
        /// <summary>
        /// True once a fetch has completed and been activated. Update checks staleness only while
        /// this is true, so at most one refetch is in flight.
        /// </summary>
        private bool isConfigFetched = false;
        
        /// <summary>
        /// Filled in Start before the dependency check, so the local fallback still works if
        /// Firebase is unavailable.
        /// </summary>
        private Dictionary<string, object> _defaultValues = new Dictionary<string, object>();

        void Start() {
            AddDefaultValues();
            FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
                var dependencyStatus = task.Result;
                if (dependencyStatus == Firebase.DependencyStatus.Available) {
                    // Defaults must be set before fetching so keys missing on the server still
                    // resolve to these values, and before lookups go to Firebase.
                    FirebaseRemoteConfig.SetDefaults(_defaultValues);
                    firebaseIsInitialized = true;
                    
                    InitializeFirebaseComponents();
                } else {
                    UnityEngine.Debug.LogError(String.Format(
                        "Could not resolve all Firebase dependencies: {0}", dependencyStatus));
                    firebaseIsInitialized = false;
                }
            });
        }

        void Update() {
            // No staleness check until Firebase is up and a first fetch has finished.
            if (!firebaseIsInitialized || !isConfigFetched) return;

            const float hoursToUpdateData = 12;
            var now = DateTime.Now;
            var lastFetchTime = FirebaseRemoteConfig.Info.FetchTime;
            // Hours since the last fetch, minus 3. With the threshold of 12, a refetch starts only
            // after more than 15 hours: a fetch 16 hours ago gives 13.
            var timeDiff = (float)now.Subtract(lastFetchTime).TotalHours - 3f;
            if (timeDiff > hoursToUpdateData) {
                // Cleared before refetching so Update does not start a new fetch every frame while
                // this one runs.
                isConfigFetched = false;
                InitializeFirebaseComponents();
            }
        }

        private void InitializeFirebaseComponents() {
            // ContinueWith without options runs whether the fetch succeeded or failed.
            // ActivateFetched is called and isConfigFetched is set either way.
            Task.WhenAll(new List<Task> {
                InitializeRemoteConfig()
            }).ContinueWith(task => {
                FirebaseRemoteConfig.ActivateFetched();
                isConfigFetched = true;
            });
        }

        private Task InitializeRemoteConfig() {
            // A zero cache expiration asks the server for values whatever the age of the cached
            // ones.
            return FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero);
        }
 
        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so each key may be added only once per run.
        /// </summary>
        private void AddDefaultValues() {
            //IAP settings
            _defaultValues.Add(NortevikPurchasing.IapId_FastHint, "FastHint:Ever");
            _defaultValues.Add(NortevikPurchasing.IapId_UnlockNoAds, "UnlockNoAds:Ever");
            _defaultValues.Add(NortevikPurchasing.IapId_Skip, "Skip:Ever");
            _defaultValues.Add(NortevikPurchasing.IapId_GoldMaster, "FastHint:Ever, Skip:Ever, UnlockNoAds:Ever, PreviewHint:Ever");
            _defaultValues.Add(NortevikPurchasing.IapId_LikeABoss, "FastHint:Ever, Skip:Ever, UnlockNoAds:Ever, PreviewHint:50");
            _defaultValues.Add(NortevikPurchasing.IapId_PreviewHintPack, "PreviewHint:" + iap_PreviewHintPackDefaultSize);
            // The pack size is also stored as a string under the IAP id plus "Size".
            _defaultValues.Add(NortevikPurchasing.IapId_PreviewHintPack + "Size", iap_PreviewHintPackDefaultSize.ToString());
            
            //GamePlayFeature settings
            _defaultValues.Add(NortevikPlayer.FeatureId_PreviewHint + "_InitialCount", "3");
            _defaultValues.Add(NortevikPlayer.FeatureId_PreviewHint + "_DefaultRewards", "0");

            _defaultValues.Add(feature_ScenesBetweenADs, "2");  //between ADs in main menu and after puzzles
            _defaultValues.Add(feature_ADsTestDeviceIDs, string.Empty);
            _defaultValues.Add(feature_HintTimeout, "30");
            
            //AdMob settings
            if(Application.platform == RuntimePlatform.Android) {
                // AppController.Instance must already exist when Start runs.
                if (AppController.Instance.subPlatform.Equals(AndroidSubPlatform.GooglePlay)) {
                    _defaultValues.Add(feature_AdmobAndroidID, "ca-app-pub-0000000000000000/0000000001");
                    _defaultValues.Add(feature_AdmobAndroidHighID, "ca-app-pub-0000000000000000/0000000002");
                    // Each store's link scheme is combined with this app's Application.identifier.
                    _defaultValues.Add(feature_RateURL, "market://details?id=" + Application.identifier);
                } else if (AppController.Instance.subPlatform.Equals(AndroidSubPlatform.SamsungGalaxyApps)) {
                    _defaultValues.Add(feature_AdmobAndroidID, "ca-app-pub-0000000000000000/0000000003");
                    _defaultValues.Add(feature_AdmobAndroidHighID, "ca-app-pub-0000000000000000/0000000004");
                    _defaultValues.Add(feature_RateURL, "samsungapps://ProductDetail/" + Application.identifier);
                } else if (AppController.Instance.subPlatform.Equals(AndroidSubPlatform.Amazon)) {
                    _defaultValues.Add(feature_AdmobAndroidID, "ca-app-pub-0000000000000000/0000000005");
                    _defaultValues.Add(feature_AdmobAndroidHighID, "ca-app-pub-0000000000000000/0000000006");
                    _defaultValues.Add(feature_RateURL, "amzn://apps/android?p=" + Application.identifier);
                } else if (AppController.Instance.subPlatform.Equals(AndroidSubPlatform.AmazonUnderground)) {
                    _defaultValues.Add(feature_AdmobAndroidID, "ca-app-pub-0000000000000000/0000000005");
                    _defaultValues.Add(feature_AdmobAndroidHighID, "ca-app-pub-0000000000000000/0000000006");
                    _defaultValues.Add(feature_RateURL, "amzn://apps/android?p=" + Application.identifier);
                }
            } else if(Application.platform == RuntimePlatform.OSXPlayer) {
                _defaultValues.Add(feature_RateURL, "https://itunes.apple.com/us/app/example-app/id0000000000?mt=12");
            }
            _defaultValues.Add(feature_ScenesBetweenRateDialog, "5");
            
            _defaultValues.Add(feature_PhotoHintGiftCount, "3");
            _defaultValues.Add(feature_PhotoHintGiftLevels, "5,14");
            
            _defaultValues.Add(feature_TestID, "000000000000000000000; ");
            _defaultValues.Add(feature_AdMobKeywords, String.Empty);

            _defaultValues.Add(openAllScenes, "NO");

            //data for firebase crm promo
            _defaultValues.Add(promo_startPromoSessionCount, "2");
            _defaultValues.Add(promo_sessionsBetweenPromo, "2");
            _defaultValues.Add(promo_timeBetweenPromo, "12");
            // A comma-separated list of application IDs kept as one string.
            _defaultValues.Add(promo_applicationIDForPromo, "com.zenvozo.hiddenobjectgames.loveromance,com.zenvozo.holmes,com.zenvozo.zombies,com.zenvozo.timetrap,com.zenvozo.hiddenobjectadventure.aroundtheworld");
        }

        public string getTAGsValue(string key) {
            if (firebaseIsInitialized) {
                // Before any fetch is activated, this reads what Remote Config holds, which
                // includes the defaults set in Start.
                var currTAG = FirebaseRemoteConfig.GetValue(key).StringValue; //load FirebaseTAGsValue
                Debug.Log("TIMETRAP TAGsManager : TAGs was loaded | currTAG:key = " + currTAG + ":" + key);
                return currTAG;
            }

            Debug.Log("TIMETRAP TAGsManager : TAGs not updated -> load default");

            object obj;
            if (_defaultValues.TryGetValue(key, out obj))
            {
                Debug.Log("TIMETRAP TAGsManager : _defaultValues | currTAG:key = " + obj + ":" + key);
                // Every default is stored as a string, so ToString returns it unchanged.
                return obj.ToString();
            }

            Debug.Log("ERROR : TIMETRAP TAGsManager : getTAGsValue - " + key + " - no such key in _defaultValues");
            // Unknown keys give null, which callers must handle.
            return null;
         }
}

/*
 * Keeps one persistent controller for the game. It holds player progress and settings in
 * PlayerPrefs behind properties, reacts to every scene load, and routes every level change. Awake
 * publishes the static Instance, caches sibling components and subscribes OnSceneWasLoaded to
 * scene loads; Start keeps the object alive across loads so that handler fires for each later
 * scene. A level change goes through MoveToLevel, which picks music, may open a one-time bonus
 * dialog or an interstitial instead of loading, and otherwise starts SafeApplicationLoadLevel. The
 * stored _levelToLoad lets helperCallbackLoadLevel finish a load later. Static helpers keep
 * per-level stars and found items in PlayerPrefs and read the fixed level table.
 */
using Fabric.Answers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace lannebex.domain
{
    /// <summary>
    /// Singleton MonoBehaviour; the static helpers below that touch Instance (SetStarsForLevel,
    /// ShouldOpenAllLevels through Instance.TAGsManager) need Awake to have run first.
    /// </summary>
    public class AppController : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so if a second AppController wakes in a later scene it replaces this
        /// reference.
        /// </summary>
        public static AppController Instance;

        [HideInInspector]
        public float summaryTouchMoving;

        [HideInInspector]
        public Vector3 mouseDownPosition = Vector3.zero;

        /// <summary>
        /// Compared in MoveToLevel; the one-time bonus dialogs are only considered when this is
        /// GooglePlay or SamsungGalaxyApps, and other values skip straight to the normal load path.
        /// </summary>
        public AndroidSubPlatform subPlatform;

        /// <summary>
        /// When set, Awake deletes every PlayerPrefs key before any counter is read, so all
        /// persisted properties start again from their getter defaults.
        /// </summary>
        public bool ForceFirstLaunch = false;

        /// <summary>
        /// Awake forces this to false whenever Unity reports a non-debug build.
        /// </summary>
        public static bool isDebugBuild = false;

        /// <summary>
        /// Recomputed on each load of a scene other than build index 0 and on successful
        /// authentication; ShouldOpenAllLevels returns true early once this is true, so it stays
        /// true for the rest of the session.
        /// </summary>
        [HideInInspector]
        public bool OpenAllLevels = false;

        /// <summary>
        /// Reset to 0 on every scene load by OnSceneWasLoaded.
        /// </summary>
        public int trickCounter = 0;

        /// <summary>
        /// Instantiated by CheckRateDialog only when no object named RateDialog is already active.
        /// </summary>
        public UnityEngine.Object RateDialogPrefab;
        public UnityEngine.Object DialogPrefab;
        /// <summary>
        /// One prefab serves all three one-time dialogs in MoveToLevel; they differ only by the
        /// object name given after instantiation.
        /// </summary>
        public UnityEngine.Object hintBonusPanelPrefab;

        private int _ScoreValue = 0;
        /// <summary>
        /// This field, the next one and the Achiv fields below are overwritten from PlayerPrefs on
        /// every get, so they only hold the last value read; PlayerPrefs is the real store and
        /// setters never write these fields.
        /// </summary>
        private int _PlayedLevelsRateCount = 0;
        private int _PlayerRatedGame = 0;

        /// <summary>
        /// Starts at 1 and is set back to 1 by cleanUps on every scene load.
        /// </summary>
        private int _ScoreMultiplierValue = 1;

        private int _FoundStandItem = 0;
        /// <summary>
        /// Starts below 1 so the first get loads the value from PlayerPrefs.
        /// </summary>
        private int _LastPlayedGameLevel = 0;
        /// <summary>
        /// Starts at 1, below the 2 the getter treats as loaded, so the first get reads
        /// PlayerPrefs.
        /// </summary>
        private int _LastPlayedLevel = 1;
        /// <summary>
        /// Stays 0 until the first get loads it; the setter compares against this field, so read
        /// the property before setting it.
        /// </summary>
        private int _MaxPlayedLevel = 0;

        private int _AchivMaxStarsLevels = 0;
        private int _AchivLevelsWithoutHint = 0;
        private int _AchivLevelsWithoutBlackScreen = 0;
        

        /// <summary>
        /// Reset to false on every Awake.
        /// </summary>
        [HideInInspector]
        public bool ShouldShowShopOnLoad;

        /// <summary>
        /// The component caches below are filled in Awake; most getters also fetch them lazily from
        /// this GameObject if still null.
        /// </summary>
        private GUIParameters _GUIParams;
        private ADsManager _ADsManager;
        private NortevikPurchasing _nortevikPurchasing;
        private TAGsManager _TAGsManager;
        private AudioManager _AudioManager;

        /// <summary>
        /// Created in Awake; nortevikPlayer reads CurrentPlayer from it, so that property throws if
        /// used before Awake.
        /// </summary>
        private AppModel _model;
        /// <summary>
        /// Set by MoveToLevel before its early returns; when it shows an interstitial instead of
        /// loading, this number is what helperCallbackLoadLevel loads later.
        /// </summary>
        private int _levelToLoad = 0;
        private int _scenesPlayedFromLastAD = 0;

        /// <summary>
        /// Unlike the neighbouring getters there is no lazy lookup here, so this is null until
        /// Awake assigns it.
        /// </summary>
        public ADsManager ADsManager
        {
            get
            {
                return _ADsManager;
            }
        }

        public NortevikPurchasing nortevikPurchasing
        {
            get
            {
                if (_nortevikPurchasing == null)
                {
                    _nortevikPurchasing = gameObject.GetComponent<NortevikPurchasing>();
                }
                return _nortevikPurchasing;
            }
        }

        /// <summary>
        /// Level names listed here make ShowHintForLevel return false.
        /// </summary>
        private static List<string> HideHintList = new List<string>()
        { "fake_scene" };

        public TAGsManager TAGsManager
        {
            get
            {
                if (_TAGsManager == null)
                {
                    _TAGsManager = gameObject.GetComponent<TAGsManager>();
                }
                return _TAGsManager;
            }
        }

        public AudioManager AudioManager
        {
            get
            {
                if (_AudioManager == null)
                {
                    _AudioManager = gameObject.GetComponent<AudioManager>();
                }
                return _AudioManager;
            }
        }

        public int LevelToLoad
        {
            get
            {
                return _levelToLoad;
            }
        }

        public NortevikPlayer nortevikPlayer
        {
            get
            {
                return _model.CurrentPlayer;
            }
        }

        /// <summary>
        /// Besides the lazy lookup, every read calls Recheck on the component, so each access pays
        /// for that call; OnSceneWasLoaded reads it once per load.
        /// </summary>
        public GUIParameters GUIParams
        {
            get
            {
                if (this._GUIParams == null)
                {
                    this._GUIParams = gameObject.GetComponent<GUIParameters>();
                }

                _GUIParams.Recheck();

                return this._GUIParams;
            }
        }

        /// <summary>
        /// Keys come from GetLevelNameByIndex for indices 1 to 31. The four integers are passed
        /// straight to the LevelParameters constructor. In each row either the second is positive
        /// and the third is -1, or the second is -1 and the third is 1000. GetLevelNameByIndex maps
        /// unknown indices to "LevelHall", so adding a row with an index that has no switch case
        /// would repeat that key; the collection initializer then throws on Add and the static
        /// initialization of the class fails.
        /// </summary>
        public static Dictionary<string, LevelParameters> LevelsData = new Dictionary<string, LevelParameters>()
        { {GetLevelNameByIndex(1), new LevelParameters(10000, -1, 1000, 15)},
            {GetLevelNameByIndex(2), new LevelParameters(10000, -1, 1000, 10)},
            {GetLevelNameByIndex(3), new LevelParameters(10000, -1, 1000, 10)},
            {GetLevelNameByIndex(4), new LevelParameters(10000, 100, -1, 15)},
            {GetLevelNameByIndex(5), new LevelParameters(10000, -1, 1000, 10)},
            {GetLevelNameByIndex(6), new LevelParameters(10000, -1, 1000, 9)},
            {GetLevelNameByIndex(7), new LevelParameters(10000, -1, 1000, 14)},
            {GetLevelNameByIndex(8), new LevelParameters(10000, 20, -1, 3)},
            {GetLevelNameByIndex(9), new LevelParameters(10000, -1, 1000, 15)},
            {GetLevelNameByIndex(10), new LevelParameters(10000, -1, 1000, 15)},
            {GetLevelNameByIndex(11), new LevelParameters(10000, -1, 1000, 10)},
            {GetLevelNameByIndex(12), new LevelParameters(10000, -1, 1000, 15)},
            {GetLevelNameByIndex(13), new LevelParameters(10000, -1, 1000, 10)},
            {GetLevelNameByIndex(14), new LevelParameters(10000, -1, 1000, 10)},
            {GetLevelNameByIndex(15), new LevelParameters(10000, -1, 1000, 15)},
            {GetLevelNameByIndex(16), new LevelParameters(10000, 100, -1, 15)},
            {GetLevelNameByIndex(17), new LevelParameters(10000, -1, 1000, 15)},
            {GetLevelNameByIndex(18), new LevelParameters(10000, -1, 1000, 10)},
            {GetLevelNameByIndex(19), new LevelParameters(10000, 20, -1, 3)},
            {GetLevelNameByIndex(20), new LevelParameters(10000, 100, -1, 16)},
            {GetLevelNameByIndex(21), new LevelParameters(10000, -1, 1000, 15)},
            {GetLevelNameByIndex(22), new LevelParameters(10000, -1, 1000, 10)},
            {GetLevelNameByIndex(23), new LevelParameters(10000, -1, 1000, 15)},
            {GetLevelNameByIndex(24), new LevelParameters(10000, 100, -1, 15)},
            {GetLevelNameByIndex(25), new LevelParameters(10000, -1, 1000, 10)},
            {GetLevelNameByIndex(26), new LevelParameters(10000, -1, 1000, 15)},
            {GetLevelNameByIndex(27), new LevelParameters(7000, -1, 1000, 12)},
            {GetLevelNameByIndex(28), new LevelParameters(10000, -1, 1000, 10)},
            {GetLevelNameByIndex(29), new LevelParameters(10000, -1, 1000, 15)},
            {GetLevelNameByIndex(30), new LevelParameters(10000, 100, -1, 12)},
            {GetLevelNameByIndex(31), new LevelParameters(10000, 10, -1, 5)} };

        /// <summary>
        /// Negative values are clamped: setting -50 stores 0, setting 120 stores 120.
        /// </summary>
        public int ScoreValue
        {
            get { return _ScoreValue; }
            set
            {
                if (value < 0)
                {
                    _ScoreValue = 0;
                }
                else
                {
                    _ScoreValue = value;
                }
            }
        }

        public int ScoreMultiplierValue
        {
            get { return _ScoreMultiplierValue; }
            set { _ScoreMultiplierValue = value; }
        }

        /// <summary>
        /// Backed only by PlayerPrefs; Awake's ++SessionCount reads, adds one and writes back with
        /// Save, so a stored 4 becomes 5 on each launch.
        /// </summary>
        public int SessionCount
        {
            get
            {
                return PlayerPrefs.GetInt("SessionsCount", 0);
            }
            set
            {
                PlayerPrefs.SetInt("SessionsCount", value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Stored as 0 or 1; the setter compares with the current value first so an unchanged flag
        /// causes no write or Save.
        /// </summary>
        public bool shallShowLeaderboard
        {
            get
            {
                int val = PlayerPrefs.GetInt("ShowLeaderboard", 0);
                return val != 0;
            }
            set
            {
                bool oldval = shallShowLeaderboard;
                if (oldval != value)
                {
                    int val = value ? 1 : 0;
                    PlayerPrefs.SetInt("ShowLeaderboard", val);
                    PlayerPrefs.Save();
                }
            }
        }

        /// <summary>
        /// Awake resets this to 0 on every launch, so the count CheckRateDialog compares with its
        /// threshold only covers the current session.
        /// </summary>
        public int PlayedLevelsRateCount
        {
            get
            {
                _PlayedLevelsRateCount = PlayerPrefs.GetInt("PlayedLevelsRateCount", 0);
                return _PlayedLevelsRateCount;
            }
            set
            {
                PlayerPrefs.SetInt("PlayedLevelsRateCount", value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// CheckRateDialog only opens the rate dialog while this reads 0.
        /// </summary>
        public int PlayerRatedGame
        {
            get
            {
                _PlayerRatedGame = PlayerPrefs.GetInt("PlayerRatedGame", 0);
                return _PlayerRatedGame;
            }
            set
            {
                PlayerPrefs.SetInt("PlayerRatedGame", value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// MoveToLevel's ++ reads, adds one and saves on every call, including calls that end in a
        /// bonus dialog.
        /// </summary>
        public int ScenesPlayedFromLastAD
        {
            get
            {
                _scenesPlayedFromLastAD = PlayerPrefs.GetInt("ScenesPlayedFromLastAD", 0);
                return _scenesPlayedFromLastAD;
            }
            set
            {
                PlayerPrefs.SetInt("ScenesPlayedFromLastAD", value);
                PlayerPrefs.Save();
            }
        }

        public int FoundStandItem
        {
            get
            {
                return _FoundStandItem;
            }
            set { _FoundStandItem = value; }
        }

        /// <summary>
        /// Values below 2 are never stored, so build indices 0 and 1 can't become the last played
        /// level; setting 1 is ignored, setting 5 caches and saves 5. A cached value below 2 means
        /// not loaded yet, and the getter then reads PlayerPrefs with a default of 2.
        /// </summary>
        public int LastPlayedLevel
        {
            get
            {
                if (_LastPlayedLevel < 2)
                {
                    _LastPlayedLevel = PlayerPrefs.GetInt("LastPlayedLevel", 2);
                }
                return (_LastPlayedLevel);
            }
            set
            {
                if (value >= 2)
                {
                    this._LastPlayedLevel = value;
                    PlayerPrefs.SetInt("LastPlayedLevel", value);
                    PlayerPrefs.Save();
                }
            }
        }

        /// <summary>
        /// The setter accepts any value; the getter reloads from PlayerPrefs (default 1) whenever
        /// the cached value is below 1. SafeApplicationLoadLevel and the main menu scroll position
        /// both depend on it.
        /// </summary>
        public int LastPlayedGameLevel
        {
            get
            {
                if (_LastPlayedGameLevel < 1)
                {
                    _LastPlayedGameLevel = PlayerPrefs.GetInt("LastPlayedGameLevel", 1);
                }
                return (_LastPlayedGameLevel);
            }
            set
            {
                this._LastPlayedGameLevel = value;
                PlayerPrefs.SetInt("LastPlayedGameLevel", value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Only ever raises the stored maximum: with 7 stored, setting 5 changes nothing and
        /// setting 9 saves 9.
        /// </summary>
        public int MaxPlayedLevel
        {
            get
            {
                if (_MaxPlayedLevel < 1)
                {
                    _MaxPlayedLevel = PlayerPrefs.GetInt("MaxPlayedLevel", 1);
                }

                return _MaxPlayedLevel;
            }
            set
            {
                if (this._MaxPlayedLevel < value)
                {
                    this._MaxPlayedLevel = value;
                    PlayerPrefs.SetInt("MaxPlayedLevel", value);
                    PlayerPrefs.Save();
                }
            }
        }

        /// <summary>
        /// -1 marks the value as not loaded; any negative cached value makes the next get read
        /// PlayerPrefs again, default 1.0.
        /// </summary>
        private float _MusicVolume = -1.0f;
        public float MusicVolume
        {
            get
            {
                if (_MusicVolume < 0.0f)
                {
                    _MusicVolume = PlayerPrefs.GetFloat("MusicVolume", 1.0f);
                }

                return _MusicVolume;
            }
            set
            {
                _MusicVolume = value;
                PlayerPrefs.SetFloat("MusicVolume", value);
            }
        }

        /// <summary>
        /// Same lazy-load rule as MusicVolume: negative means not loaded, default 1.0.
        /// </summary>
        private float _SoundVolume = -1.0f;
        public float SoundVolume
        {
            get
            {
                if (_SoundVolume < 0.0f)
                {
                    _SoundVolume = PlayerPrefs.GetFloat("SoundVolume", 1.0f);
                }
                return _SoundVolume;
            }
            set
            {
                _SoundVolume = value;
                PlayerPrefs.SetFloat("SoundVolume", value);
            }
        }

        /// <summary>
        /// SetStarsForLevel increments this each time a level first reaches 3 stars.
        /// </summary>
        public int AchivMaxStarsLevels
        {
            get
            {
                _AchivMaxStarsLevels = PlayerPrefs.GetInt("AchivMaxStarsLevels", 0);
                return _AchivMaxStarsLevels;
            }
            set
            {
                PlayerPrefs.SetInt("AchivMaxStarsLevels", value);
                PlayerPrefs.Save();
            }
        }

        public int AchivLevelsWithoutHint
        {
            get
            {
                _AchivLevelsWithoutHint = PlayerPrefs.GetInt("AchivLevelsWithoutHint", 0);
                return _AchivLevelsWithoutHint;
            }
            set
            {
                PlayerPrefs.SetInt("AchivLevelsWithoutHint", value);
                PlayerPrefs.Save();
            }
        }

        public int AchivLevelsWithoutBlackScreen
        {
            get
            {
                _AchivLevelsWithoutBlackScreen = PlayerPrefs.GetInt("AchivLevelsWithoutBlackScreen", 0);
                return _AchivLevelsWithoutBlackScreen;
            }
            set
            {
                PlayerPrefs.SetInt("AchivLevelsWithoutBlackScreen", value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Values used by OnApplicationFocus: -1 is not above 1, so before any focus loss has been
        /// recorded, regaining focus sets 30 fps; 0.05 is the physics step restored in that case.
        /// </summary>
        int savedTargetFrameRate = -1;
        float savedFixedDeltaTime = 0.05f;

        /// <summary>
        /// Order matters: prefs are wiped before any counter is read, Instance is published before
        /// other scripts can use it, and the model exists before nortevikPlayer is touched.
        /// </summary>
        void Awake()
        {
            if (!Debug.isDebugBuild)
            {
                isDebugBuild = false;
            }

            if (this.ForceFirstLaunch)
            {
                NortevikUtils.NortevikDebugOut("NORTEVIK AppController : ForceFirstLaunch - userPrefs DeleteAll");
                // Wiping here, ahead of ++SessionCount, means a forced first launch counts as
                // session 1.
                PlayerPrefs.DeleteAll();
                PlayerPrefs.Save();
            }

            AppController.Instance = this;
            this._GUIParams = gameObject.GetComponent<GUIParameters>();

            this._model = new AppModel();

            this._TAGsManager = gameObject.GetComponent<TAGsManager>();
            this._nortevikPurchasing = gameObject.GetComponent<NortevikPurchasing>();
            this._AudioManager = gameObject.GetComponent<AudioManager>();
            this._ADsManager = gameObject.GetComponent<ADsManager>();

            // Counts every Awake as a session and restarts the per-session rate-dialog count.
            ++SessionCount;
            this.ShouldShowShopOnLoad = false;
            this.PlayedLevelsRateCount = 0;

            // Every later scene load runs OnSceneWasLoaded, which relies on Start's
            // DontDestroyOnLoad keeping this object alive.
            SceneManager.sceneLoaded += OnSceneWasLoaded;

            NortevikUtils.NortevikDebugOut("NORTEVIK AppController : Awake end");
        }

        /// <summary>
        /// Runs after every Awake, so the managers cached there are already available.
        /// </summary>
        void Start()
        {
            NortevikUtils.NortevikDebugOut("NORTEVIK AppController : Start");
            // Without this the controller and its sibling managers would be destroyed on the first
            // scene change and the sceneLoaded handler would stop firing.
            DontDestroyOnLoad(this.gameObject);

            NortevikUtils.NortevikDebugOut("NORTEVIK Fabric Initialize on start");
            Fabric.Runtime.Fabric.Initialize();

            OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID")
                        .HandleNotificationOpened(HandleNotificationOpened)
                        .EndInit();
            // Pushes that arrive while the app is in the foreground are shown as system
            // notifications.
            OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;
        }

        private static OneSignal.NotificationOpened fm;
        private static void HandleNotificationOpened(OSNotificationOpenedResult result) { }

        /// <summary>
        /// The back key is polled first, then the pointer tracking below is updated.
        /// </summary>
        void Update()
        {
            checkAndroidButtonsPress();

            // The press point and the pointer's movement since the press, read by the random-tap
            // counting of the game logics.
            if (Input.GetButtonDown("Fire1"))
                mouseDownPosition = Input.mousePosition;
            if (Input.GetButton("Fire1"))
                summaryTouchMoving = Vector3.Distance(Input.mousePosition, mouseDownPosition);
        }

        /// <summary>
        /// On success, re-evaluates OpenAllLevels. On failure, stores CancelAutoGPGS = 1 and saves
        /// it.
        /// </summary>
        private void onProcessAuthentication(bool success)
        {
            NortevikUtils.NortevikDebugOut("NORTEVIK : GPGS : onProcessAuthentication | success = " + success);
            if (success)
            {
                OpenAllLevels = ShouldOpenAllLevels();
                NortevikUtils.NortevikDebugOut("NORTEVIK : AppController : onProcessAuthentication | ShouldOpenAllLevels = " + OpenAllLevels);
            }
            else
            {
                NortevikUtils.NortevikDebugOut("NORTEVIK : GPGS : set `CancelAutoGPGS`");
                PlayerPrefs.SetInt("CancelAutoGPGS", 1);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Reads everything from SceneManager.GetActiveScene() rather than the scene argument. Then
        /// it logs analytics, updates progress counters, loads an interstitial, adjusts scene UI
        /// and resets per-scene values. Several steps look objects up by name and will throw if a
        /// scene lacks them.
        /// </summary>
        void OnSceneWasLoaded(Scene scene, LoadSceneMode mode)
        {
            int levelIndex = SceneManager.GetActiveScene().buildIndex;

            NortevikUtils.NortevikDebugOut("NORTEVIK AppController : OnLevelWasLoaded - " + levelIndex);
            // The pass count is the FindGame<buildIndex> pref, 0 when the key is absent.
            Analytics.CustomEvent("Scene loaded", new Dictionary<string, object>
                        {
                            { "location", levelIndex },
                            { "Pass count", PlayerPrefs.GetInt("FindGame" + SceneManager.GetActiveScene().buildIndex)}
                        });

            // The pass is capped at 2, so the level name gets suffix #1, #2 or #3: a stored count
            // of 0 gives "#1", 1 gives "#2" and 5 gives "#3".
            int pass = PlayerPrefs.GetInt("FindGame" + SceneManager.GetActiveScene().buildIndex) >= 2 ? 2 : PlayerPrefs.GetInt("FindGame" + SceneManager.GetActiveScene().buildIndex);
            string levelName = SceneManager.GetActiveScene().name + "#" + (pass + 1).ToString();
            Dictionary<string, object> levelStartData = new Dictionary<string, object>();
            levelStartData.Add("LocationIndex", SceneManager.GetActiveScene().buildIndex);
            levelStartData.Add("Pass count", PlayerPrefs.GetInt("FindGame" + SceneManager.GetActiveScene().buildIndex));
            Answers.LogLevelStart(levelName, levelStartData);

            // Every scene must contain an active object named EventSystem with that component, or
            // this throws. A 20-pixel drag threshold keeps small finger movement counted as a
            // click rather than a drag.
            var EventSystem = GameObject.Find("EventSystem");
            var m_EventSystem = EventSystem.GetComponent<EventSystem>();
            m_EventSystem.pixelDragThreshold = 20;

            trickCounter = 0;

            // Scene 0 keeps the previous OpenAllLevels value; every other scene re-evaluates it.
            if (SceneManager.GetActiveScene().buildIndex != 0)
            {
                OpenAllLevels = ShouldOpenAllLevels();
            }
            NortevikUtils.NortevikDebugOut("NORTEVIK AppController : OnLevelWasLoaded | OpenAllLevels == " + OpenAllLevels.ToString());

            string currentLevelName = SceneManager.GetActiveScene().name;
            if (currentLevelName.Equals("MainMenu"))
            {
                GameObject SelectLevelScrollView = GameObject.Find("SelectLevelScrollView");
                if (null != SelectLevelScrollView)
                {
                    ScrollRect tmpScrollRect = SelectLevelScrollView.GetComponent<ScrollRect>();

                    CoverFlowScroll ScrollViewComponent = GameObject.Find("SelectLevelScrollView").GetComponent<CoverFlowScroll>();
                    if (ScrollViewComponent != null)
                    {
                        // Button indices are the build index minus 2, so LastPlayedGameLevel 5
                        // scrolls to button 3. A value of 1 or of scene count minus 2 goes to
                        // button 0.
                        if (LastPlayedGameLevel == SceneManager.sceneCountInBuildSettings - 2 || LastPlayedGameLevel == 1)
                        {
                            ScrollViewComponent.GoToButton(0);
                        }
                        else
                        {
                            ScrollViewComponent.GoToButton(LastPlayedGameLevel - 2);
                        }
                    }
                }
            }
            else
            {
                // Progress is only recorded for build index 2 and above, and never for the last
                // scene in the build. Loading index 7 sets both last-played properties to 7.
                if (levelIndex >= 2 && levelIndex != SceneManager.sceneCountInBuildSettings - 1)
                {
                    this.FoundStandItem = 0;
                    this.LastPlayedLevel = levelIndex;
                    this.LastPlayedGameLevel = levelIndex;

                    // The getter runs first here, which loads the stored maximum into the field
                    // before the setter compares against it.
                    if (levelIndex > this.MaxPlayedLevel)
                    {
                        this.MaxPlayedLevel = levelIndex;
                    }
                }
            }

            // On the first load of build index 2, click counting is suspended and the flag is
            // stored. On later loads ZoomInfoPanel is hidden instead. GameObject.Find only returns
            // active objects, so the panel must exist and be active in that scene or SetActive
            // throws.
            if (levelIndex == 2 && !PlayerPrefs.HasKey("ZoomInfoWasShown"))
            {
                if (GameLogicFind.Instance != null)
                {
                    GameLogicFind.Instance.ignoreClickCounting = true;
                }
                if (GameLogicFindPair.Instance != null)
                {
                    GameLogicFindPair.Instance.ignoreClickCounting = true;
                }
                PlayerPrefs.SetInt("ZoomInfoWasShown", 1);
            }
            else if (levelIndex == 2 && PlayerPrefs.HasKey("ZoomInfoWasShown"))
            {
                GameObject ZoomInfoPanel = GameObject.Find("ZoomInfoPanel");
                ZoomInfoPanel.SetActive(false);
            }

            // Preloads an interstitial for every scene past index 1 except the last one, unless
            // the player owns the no-ads feature. The ADsManager null check runs before
            // nortevikPlayer is read.
            if (levelIndex > 1
                    && levelIndex != SceneManager.sceneCountInBuildSettings - 1
                    && null != ADsManager
                    && !Instance.nortevikPlayer.FeatureUnlockNoAds)
            {
                this.ADsManager.RequestInterstitialHighestAd();
            }
            else
            {
                NortevikUtils.NortevikDebugOut("NORTEVIK AppController : no ADs need to load");
            }

            this.TryRecolorTextMessage();

            this.FixZooming();

            // Phones get their initial zoom reset; tablets keep the scene's own scale.
            if (!Instance.GUIParams.IsTablet)
            {
                this.TryToReZoom();
            }

            // Runs on every load, so score and multiplier never carry over between scenes.
            this.cleanUps();

            this.DebugChecks();
        }

        /// <summary>
        /// Fabric is initialized again each time the app resumes from pause.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            NortevikUtils.NortevikDebugOut("NORTEVIK AppController : OnApplicationPause = " + pauseStatus);

            if (!pauseStatus)
            {
                NortevikUtils.NortevikDebugOut("NORTEVIK Fabric Initialize on unpause");
                Fabric.Runtime.Fabric.Initialize();
            }
        }

        /// <summary>
        /// On losing focus the game is throttled and frozen, and regaining focus undoes it. A
        /// one-time PlayerPrefs self-test runs first: 3 is written and read back, and an error is
        /// logged if it doesn't match.
        /// </summary>
        void OnApplicationFocus(bool focusStatus)
        {
            NortevikUtils.NortevikDebugOut("NORTEVIK AppController : OnApplicationFocused = " + focusStatus);

            string testPrefsKey = "NortevikTestPrefs";
            if (!PlayerPrefs.HasKey(testPrefsKey))
            {
                PlayerPrefs.SetInt(testPrefsKey, 3);
                PlayerPrefs.Save();

                int pref = PlayerPrefs.GetInt(testPrefsKey, 0);
                if (pref != 3)
                {
                    NortevikUtils.NortevikDebugError("NORTEVIK : ERROR : PlayerPrefs doesn't work");
                }
            }

            if (focusStatus)
            {
                // A saved rate of 1 or less is not restored, so 30 fps is used.
                if (savedTargetFrameRate > 1)
                {
                    Application.targetFrameRate = savedTargetFrameRate;
                }
                else
                {
                    Application.targetFrameRate = 30;
                }

                Time.timeScale = 1.0f;
                Time.fixedDeltaTime = this.savedFixedDeltaTime;
            }
            else
            {
                // Frame rate drops to 1 and the physics step grows twentyfold, 0.02 becoming 0.4.
                // With timeScale 0, scaled waits such as SafeApplicationLoadLevel's delay also
                // pause until focus returns.
                savedTargetFrameRate = Application.targetFrameRate;
                Application.targetFrameRate = 1;

                savedFixedDeltaTime = Time.fixedDeltaTime;
                Time.fixedDeltaTime = 20.0f * savedFixedDeltaTime;

                Time.timeScale = 0.0f;
            }

            NortevikUtils.NortevikDebugOut("NORTEVIK : timeScale = " + Time.timeScale);
            NortevikUtils.NortevikDebugOut("NORTEVIK : fixedDeltaTime = " + Time.fixedDeltaTime);
        }
        /// <summary>
        /// Styles the text under FirstScreen/Down when a scene has it, and does nothing otherwise.
        /// Best-fit sizing between 10 and 40 with truncation keeps long messages inside the box. A
        /// half-transparent black outline offset by (1, -1) is added.
        /// </summary>
        void TryRecolorTextMessage()
        {
            GameObject FirstScreen = GameObject.Find("FirstScreen");
            if (null != FirstScreen)
            {
                Transform Down = FirstScreen.transform.Find("Down");
                if (null != Down)
                {
                    Text tmpText = Down.gameObject.GetComponentInChildren<Text>();
                    if (null != tmpText)
                    {
                        tmpText.color = Instance.GUIParams.TextParams.DefaultTextColor;

                        tmpText.resizeTextForBestFit = true;
                        tmpText.verticalOverflow = VerticalWrapMode.Truncate;
                        tmpText.resizeTextMinSize = 10;
                        tmpText.resizeTextMaxSize = 40;

                        Outline o = tmpText.gameObject.AddComponent<Outline>();
                        o.effectColor = new Color(0f, 0f, 0f, 0.5f);
                        o.effectDistance = new Vector2(1, -1);
                        o.useGraphicAlpha = true;
                    }
                }
            }
        }

        /// <summary>
        /// Applies GUIParams.PhoneLevelInitScale to the LevelCanvas zoom component;
        /// OnSceneWasLoaded only calls it on non-tablets.
        /// </summary>
        void TryToReZoom()
        {
            GameObject LevelCanvas = GameObject.Find("LevelCanvas");
            if (null != LevelCanvas)
            {
                ZoomCanvas _ZoomCanvasSC = LevelCanvas.GetComponent<ZoomCanvas>();
                if (_ZoomCanvasSC != null)
                {
                    _ZoomCanvasSC.SetScaleFactor(GUIParams.PhoneLevelInitScale);
                }
            }
        }

        /// <summary>
        /// Clamped movement stops the level from being dragged past its edges. Unity multiplies
        /// scroll velocity by decelerationRate raised to the elapsed time, so 0.02 leaves 2% of the
        /// velocity after one second and a fling stops quickly.
        /// </summary>
        void FixZooming()
        {
            GameObject LevelCanvas = GameObject.Find("LevelCanvas");
            if (LevelCanvas == null) return;

            ScrollRect m_ScrollRect = LevelCanvas.GetComponent<ScrollRect>();
            if (m_ScrollRect != null)
            {
                m_ScrollRect.movementType = ScrollRect.MovementType.Clamped;
                m_ScrollRect.inertia = true;

                m_ScrollRect.decelerationRate = 0.02f;
            }
        }

        private void cleanUps()
        {
            ScoreValue = 0;
            ScoreMultiplierValue = 1;
        }

        private void DebugChecks()
        { }

        /// <summary>
        /// On Android the Back key arrives as KeyCode.Escape. Open dialogs are closed first, then
        /// the game buttons panel gets its own chance to react.
        /// </summary>
        private void checkAndroidButtonsPress()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                NortevikUtils.NortevikDebugOut("NORTEVIK AppController : checkAndroidButtonsPress - Android \"Back\" button pressed");

                closeDialogsIfNeeded();

                if (null != GameButtonsPanel.Instance)
                {
                    GameButtonsPanel.Instance.HandleAndroidBackButtonPress();
                }
            }
        }

        /// <summary>
        /// The dialog is parented under DialogCanvas, which must exist in the scene. SetParent
        /// keeps world values by default, so local position, offsets and scale are set afterwards
        /// to make it fill the canvas at scale 1. The name Dialog is the one closeDialogsIfNeeded
        /// looks up.
        /// </summary>
        public void DisplayDialog(string title, string info)
        {
            GameObject dialog = (GameObject)Instantiate(DialogPrefab);
            dialog.name = "Dialog";
            dialog.transform.SetParent(GameObject.Find("DialogCanvas").transform);
            dialog.GetComponent<RectTransform>().localPosition = Vector3.zero;
            dialog.GetComponent<RectTransform>().offsetMax = Vector2.zero;
            dialog.GetComponent<RectTransform>().offsetMin = Vector2.zero;
            dialog.GetComponent<RectTransform>().localScale = Vector3.one;

            dialog.GetComponent<DialogPanelManager>().SetDialog(title, info);
        }

        /// <summary>
        /// Transform.Find also returns inactive children, so each dialog under DialogCanvas is
        /// checked with activeSelf before its manager is told to close. The Shop, OptionsBox and
        /// StoryDialog objects are only handled in MainMenu.
        /// </summary>
        public void closeDialogsIfNeeded()
        {
            GameObject DialogCanvas = GameObject.Find("DialogCanvas");
            if (null != DialogCanvas)
            {
                Transform suggestDialog = DialogCanvas.transform.Find("Dialog");
                if (null != suggestDialog)
                {
                    if (suggestDialog.gameObject.activeSelf)
                    {
                        suggestDialog.gameObject.GetComponent<SuggestDialogManager>().CloseDialog();
                    }
                }

                Transform shopDialog = DialogCanvas.transform.Find("Shop");
                if (null != shopDialog)
                {
                    if (shopDialog.gameObject.activeSelf)
                    {
                        shopDialog.gameObject.GetComponent<ShopPanelManager>().CloseDialog();
                    }
                }

                Transform rateDialog = DialogCanvas.transform.Find("RateDialog");
                if (null != rateDialog)
                {
                    if (rateDialog.gameObject.activeSelf)
                    {
                        rateDialog.gameObject.GetComponent<RatePanelManager>().CloseDialog();
                    }
                }
            }

            if (SceneManager.GetActiveScene().name.Equals("MainMenu"))
            {
                GameObject Shop = GameObject.Find("Shop");
                if (null != Shop)
                {
                    Shop.GetComponent<ShopPanelManager>().CloseDialog();
                }

                GameObject OptionsBox = GameObject.Find("OptionsBox");
                if (null != OptionsBox && OptionsBox.activeSelf)
                {
                    OptionsBox.SetActive(false);
                }

                GameObject StoryDialog = GameObject.Find("StoryDialog");
                if (null != StoryDialog && StoryDialog.activeSelf)
                {
                    StoryDialog.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Plays the right music, counts the scene change and remembers the target. It then either
        /// opens a one-time bonus dialog instead of loading, shows an interstitial, or starts the
        /// load. When the interstitial path is taken, nothing is loaded here;
        /// helperCallbackLoadLevel does it later.
        /// </summary>
        public void MoveToLevel(int levelNum, bool tryToShowAds)
        {
            if (levelNum == 1)
            {
                // Switching back to level 1 crossfades from the background source to the menu
                // source, but only outside build index 0 and only when a different background clip
                // is set.
                if (SceneManager.GetActiveScene().buildIndex != 0 && Instance.AudioManager.BackgroundSource.clip != null && Instance.AudioManager.BackgroundSource.clip.name != Instance.AudioManager.MenuSource.clip.name)
                {
                    this.AudioManager.fadeOut(this.AudioManager.BackgroundSource, 1.0f, 0f);
                    this.AudioManager.fadeIn(this.AudioManager.MenuSource, 2.0f, 0f);
                }
            }
            else
            {
                // Any level whose next index still exists takes its music from the gamemap XML.
                // The last index gets the final track instead.
                if (levelNum + 1 < SceneManager.sceneCountInBuildSettings)
                {
                    TextAsset ShopTuningData = (TextAsset)Resources.Load("Images/Map/gamemap", typeof(TextAsset));
                    if (null != ShopTuningData)
                    {
                        XmlDocument ShopTuningDocument = new XmlDocument();
                        try
                        {
                            // Parse errors are caught and ignored.
                            ShopTuningDocument.LoadXml(ShopTuningData.text);
                        }
                        catch (Exception)
                        {
                        }

                        XmlNodeList levelList = ShopTuningDocument.GetElementsByTagName("location");
                        // Location elements are indexed from build index 2, so levelNum 2 reads
                        // the first location and levelNum 9 the eighth.
                        XmlNode currentLevelNode = levelList[levelNum - 2];
                        Debug.Log(levelList.Count);
                        XmlAttribute soundXml = currentLevelNode.Attributes["sound"];
                        if (soundXml != null)
                        {
                            // The .mp3 extension is stripped to form a Resources path: a sound
                            // value of forest.mp3 becomes Sounds/forest. The path is also saved to
                            // BackgroundSourceClip.
                            string loadStr = "Sounds/" + soundXml.Value.Replace(".mp3", string.Empty);
                            PlayerPrefs.SetString("BackgroundSourceClip", loadStr);

                            Instance.AudioManager.BackgroundSource.clip = Resources.Load<AudioClip>(loadStr);
                            // A crossfade only happens when the new clip differs from the menu
                            // clip; otherwise the background source is just played, except in
                            // build index 0.
                            if (Instance.AudioManager.BackgroundSource.clip.name != Instance.AudioManager.MenuSource.clip.name)
                            {
                                Debug.Log("load music form " + loadStr);
                                this.AudioManager.fadeOut(this.AudioManager.MenuSource, 1.0f, 0f);
                                this.AudioManager.fadeIn(this.AudioManager.BackgroundSource, 2.0f, 0f);
                            }
                            else if (SceneManager.GetActiveScene().buildIndex != 0)
                            {
                                this.AudioManager.BackgroundSource.Play();
                            }
                        }
                        else
                        {
                            // Locations without a sound attribute fall back to this clip and
                            // follow the same crossfade rules.
                            string loadStr = "Sounds/england";
                            PlayerPrefs.SetString("BackgroundSourceClip", loadStr);

                            Instance.AudioManager.BackgroundSource.clip = Resources.Load<AudioClip>(loadStr);
                            if (Instance.AudioManager.BackgroundSource.clip.name != Instance.AudioManager.MenuSource.clip.name)
                            {
                                Debug.Log("load music form " + loadStr);
                                this.AudioManager.fadeOut(this.AudioManager.MenuSource, 1.0f, 0f);
                                this.AudioManager.fadeIn(this.AudioManager.BackgroundSource, 2.0f, 0f);
                            }
                            else if (SceneManager.GetActiveScene().buildIndex != 0)
                            {
                                this.AudioManager.BackgroundSource.Play();
                            }
                        }
                    }
                }
                else
                {
                    // Reached when levelNum + 1 equals or exceeds the scene count, the final level
                    // or the out-of-range value SafeApplicationLoadLevel sends to the main menu.
                    this.AudioManager.BackgroundSource.clip = Resources.Load<AudioClip>("Sounds/finalscript");
                    this.AudioManager.fadeIn(this.AudioManager.BackgroundSource, 1.0f, 0f);
                }
            }

            // Counted on every call, before any of the early returns below.
            Instance.ScenesPlayedFromLastAD++;

            // Stored before the early returns so helperCallbackLoadLevel can still load this level
            // after a dialog or an ad.
            this._levelToLoad = levelNum;


            // Leaving build index 4 for the first time on the two listed subplatforms shows the
            // instant hint bonus dialog. It is skipped if the player has FeatureFastHint, is
            // heading to level 1 or already has that dialog open; then the level loads directly
            // without an interstitial. Either way the method returns here.
            if (SceneManager.GetActiveScene().buildIndex == 4 && !PlayerPrefs.HasKey("isInstantHintBonusShown"))
            {
                if (Instance.subPlatform.Equals(AndroidSubPlatform.GooglePlay) || Instance.subPlatform.Equals(AndroidSubPlatform.SamsungGalaxyApps))
                {
                    if (!nortevikPlayer.FeatureFastHint && (levelNum != 1) && GameObject.Find("InstantHintBonusDialog") == null)
                    {
                        // The flag is set before the dialog opens, so it is offered at most once.
                        PlayerPrefs.SetInt("isInstantHintBonusShown", 1);
                        GameObject dialog = (GameObject)Instantiate(hintBonusPanelPrefab);
                        dialog.name = "InstantHintBonusDialog";
                        dialog.transform.SetParent(GameObject.Find("DialogCanvas").transform);
                        dialog.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                        dialog.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                        dialog.GetComponent<RectTransform>().localScale = Vector3.one;

                        Analytics.CustomEvent("Open InstantHintBonus dialog", new Dictionary<string, object>
                        {
                            { "location", SceneManager.GetActiveScene().buildIndex }
                        });

                        Dictionary<string, object> instantHintBonusGameplayDataMap = new Dictionary<string, object>();
                        instantHintBonusGameplayDataMap.Add("LocationName", SceneManager.GetActiveScene().name);
                        instantHintBonusGameplayDataMap.Add("LocationIndex", SceneManager.GetActiveScene().buildIndex);
                        Answers.LogCustom("Open InstantHintBonus dialog", instantHintBonusGameplayDataMap);
                    }
                    else
                    {
                        StartCoroutine(SafeApplicationLoadLevel(levelNum));
                    }

                    return;
                }
            }

            // Same one-time flow after build index 7 with the photo hint bonus dialog, but without
            // the FeatureFastHint condition.
            if (SceneManager.GetActiveScene().buildIndex == 7 && !PlayerPrefs.HasKey("isPhotoHintBonusShown"))
            {
                if (Instance.subPlatform.Equals(AndroidSubPlatform.GooglePlay) || Instance.subPlatform.Equals(AndroidSubPlatform.SamsungGalaxyApps))
                {
                    if (GameObject.Find("PhotoHintBonusDialog") == null && levelNum != 1)
                    {
                        PlayerPrefs.SetInt("isPhotoHintBonusShown", 1);
                        GameObject dialog = (GameObject)Instantiate(hintBonusPanelPrefab);
                        dialog.name = "PhotoHintBonusDialog";
                        dialog.transform.SetParent(GameObject.Find("DialogCanvas").transform);
                        dialog.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                        dialog.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                        dialog.GetComponent<RectTransform>().localScale = Vector3.one;

                        Analytics.CustomEvent("Open PhotoHintBonus dialog", new Dictionary<string, object>
                        {
                            { "location", SceneManager.GetActiveScene().buildIndex }
                        });

                        Dictionary<string, object> photoHintBonusGameplayDataMap = new Dictionary<string, object>();
                        photoHintBonusGameplayDataMap.Add("LocationName", SceneManager.GetActiveScene().name);
                        photoHintBonusGameplayDataMap.Add("LocationIndex", SceneManager.GetActiveScene().buildIndex);
                        Answers.LogCustom("Open PhotoHintBonus dialog", photoHintBonusGameplayDataMap);
                    }
                    else
                    {
                        StartCoroutine(SafeApplicationLoadLevel(levelNum));
                    }

                    return;
                }
            }

            // Same one-time flow after build index 33, this time without excluding level 1 as the
            // target.
            if (SceneManager.GetActiveScene().buildIndex == 33 && !PlayerPrefs.HasKey("isLastDialogShown"))
            {
                if (Instance.subPlatform.Equals(AndroidSubPlatform.GooglePlay) || Instance.subPlatform.Equals(AndroidSubPlatform.SamsungGalaxyApps))
                {
                    Debug.Log("Want to show last dialog");
                    if (GameObject.Find("LastDialog") == null)
                    {
                        Debug.Log("... and try it");
                        PlayerPrefs.SetInt("isLastDialogShown", 1);
                        GameObject dialog = (GameObject)Instantiate(hintBonusPanelPrefab);
                        dialog.name = "LastDialog";
                        dialog.transform.SetParent(GameObject.Find("DialogCanvas").transform);
                        dialog.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                        dialog.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                        dialog.GetComponent<RectTransform>().localScale = Vector3.one;

                        Analytics.CustomEvent("Open LastDialog dialog", new Dictionary<string, object>
                        {
                            { "location", SceneManager.GetActiveScene().buildIndex }
                        });

                        Dictionary<string, object> lastDialogGameplayDataMap = new Dictionary<string, object>();
                        lastDialogGameplayDataMap.Add("LocationName", SceneManager.GetActiveScene().name);
                        lastDialogGameplayDataMap.Add("LocationIndex", SceneManager.GetActiveScene().buildIndex);
                        Answers.LogCustom("Open LastDialog dialog", lastDialogGameplayDataMap);
                    }
                    else
                    {
                        Debug.Log("... but cant");
                        StartCoroutine(SafeApplicationLoadLevel(levelNum));
                    }

                    return;
                }
            }

            // With ads requested only the interstitial is shown here; the load itself waits for
            // helperCallbackLoadLevel.
            if (tryToShowAds)
            {
                Instance.ADsManager.NortevikShowInterstitial();
            }
            else
            {
                StartCoroutine(SafeApplicationLoadLevel(levelNum));
            }
        }

        /// <summary>
        /// Loads whatever MoveToLevel last stored; before any MoveToLevel call that is 0.
        /// </summary>
        public void helperCallbackLoadLevel()
        {
            NortevikUtils.NortevikDebugOut("NORTEVIK AppController : helperCallbackLoadLevel" + _levelToLoad);
            StartCoroutine(SafeApplicationLoadLevel(_levelToLoad));
        }

        /// <summary>
        /// Shows the activity indicator, waits 0.1 s of scaled time so it can appear, then picks
        /// the scene. Level 1 or the current LastPlayedGameLevel loads directly. A number equal to
        /// the scene count, one past the last build index, returns to MainMenu. Anything else is
        /// first stored in LastPlayedLevel, then LoadScreen is loaded; levelNum 9 with
        /// LastPlayedGameLevel 8 stores 9 and opens LoadScreen.
        /// </summary>
        IEnumerator SafeApplicationLoadLevel(int levelNum)
        {
            if (null != GameButtonsPanel.Instance)
            {
                GameButtonsPanel.Instance.activityIndicator.SetActive(true);
            }

            yield return new WaitForSeconds(0.1f);

            NortevikUtils.NortevikDebugWarning("NORTEVIK AppController : SafeApplicationLoadLevel" + levelNum);

            if ((levelNum == 1) || (levelNum == Instance.LastPlayedGameLevel))
            {
                SceneManager.LoadScene(levelNum);
            }
            else if (levelNum == SceneManager.sceneCountInBuildSettings)
            {
                Debug.Log("This was last playable level");
                SceneManager.LoadScene("MainMenu");
            }
            else
            {
                this.LastPlayedLevel = levelNum;
                SceneManager.LoadScene("LoadScreen");
            }
        }

        /// <summary>
        /// Opens the rate dialog once the player hasn't rated and has played enough levels this
        /// session, then restarts the count.
        /// </summary>
        public void CheckRateDialog()
        {
            NortevikUtils.NortevikDebugOut("NORTEVIK AppController : CheckRateDialog");
            int playedLevelsCountForRateDialog = 3;
            // TryParse sets the out value to 0 on failure, so the default of 3 has to be assigned
            // again. A tag value of 5 needs a count of 5; an empty or non-numeric value needs 3.
            if (!Int32.TryParse(this.TAGsManager.getTAGsValue(TAGsManager.feature_ScenesBetweenRateDialog), out playedLevelsCountForRateDialog))
            {
                NortevikUtils.NortevikDebugWarning("NORTEVIK AppController : CheckRateDialog | feature_ScenesBetweenRateDialog is empty");
                playedLevelsCountForRateDialog = 3;
            }

            if ((PlayerRatedGame == 0) && (PlayedLevelsRateCount >= playedLevelsCountForRateDialog))
            {
                NortevikUtils.NortevikDebugOut("NORTEVIK AppController : CheckRateDialog - Open");
                PlayedLevelsRateCount = 0;
                // Reuses an active RateDialog if one exists. Otherwise it creates one, parents it
                // without keeping world position, and stretches its anchors over DialogCanvas; if
                // the canvas is missing the new dialog stays unparented.
                GameObject rateDialog = GameObject.Find("RateDialog");
                if (null == rateDialog)
                {
                    rateDialog = (GameObject)Instantiate(RateDialogPrefab);
                    rateDialog.name = "RateDialog";
                    GameObject canvas = GameObject.Find("DialogCanvas");
                    if (null != canvas)
                    {
                        rateDialog.transform.SetParent(canvas.transform, false);
                        rateDialog.GetComponent<RectTransform>().anchorMin = new Vector2(0.0f, 0.0f);
                        rateDialog.GetComponent<RectTransform>().anchorMax = new Vector2(1.0f, 1.0f);
                        rateDialog.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
                    }
                }
                rateDialog.GetComponent<RatePanelManager>().OpenRateDialog();
            }
            NortevikUtils.NortevikDebugOut("NORTEVIK AppController : CheckRateDialog - return");
        }

        /// <summary>
        /// Sticky once true. Otherwise it depends on the openAllScenes tag matching exactly "YES",
        /// case-sensitive, with null treated as no.
        /// </summary>
        public bool ShouldOpenAllLevels()
        {
            if (this.OpenAllLevels)
            {
                return true;
            }

            string openScene = Instance.TAGsManager.getTAGsValue(TAGsManager.openAllScenes);
            if ((openScene != null) && openScene.Equals("YES"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the click-counting flag on each game-logic singleton that exists in the current
        /// scene. For the difference game the flag lives on its DifferenceTimer component, which
        /// must be present.
        /// </summary>
        public static void IgnoreClicking(bool value)
        {
            if (GameLogicFind.Instance != null)
            {
                Debug.Log("Ignore Clicking Find: " + value);
                GameLogicFind.Instance.ignoreClickCounting = value;
            }
            if (GameLogicFindPair.Instance != null)
            {
                Debug.Log("Ignore Clicking FindPair: " + value);
                GameLogicFindPair.Instance.ignoreClickCounting = value;
            }
            if (GameLogicDifference.Instance != null)
            {
                Debug.Log("Ignore Clicking Difference: " + value);
                GameLogicDifference.Instance.gameObject.GetComponent<DifferenceTimer>().ignoreClickCounting = value;
            }
        }

        /// <summary>
        /// Kept under a MaxPlayedItemsCount_&lt;level&gt; key.
        /// </summary>
        public static void SetMaxPlayedItemsCountForLevel(int levelNum, int maxPlayedItemsCount)
        {
            String MaxPlayedTailKey = "MaxPlayedItemsCount_" + levelNum.ToString();

            PlayerPrefs.SetInt(MaxPlayedTailKey, maxPlayedItemsCount);
            PlayerPrefs.Save();
        }
        /// <summary>
        /// Returns -1 when nothing was ever stored for the level.
        /// </summary>
        public static int GetMaxPlayedItemsCountForLevel(int levelNum)
        {
            String MaxPlayedTailKey = "MaxPlayedItemsCount_" + levelNum.ToString();

            return PlayerPrefs.GetInt(MaxPlayedTailKey, -1);
        }

        /// <summary>
        /// Returns 0 when nothing was stored; SetPlayedItemsForLevel keeps this count.
        /// </summary>
        public static int GetPlayedItemsCountForLevel(int levelNum)
        {
            String PlayedTailKey = "PlayedItemsCount_" + levelNum.ToString();

            return PlayerPrefs.GetInt(PlayedTailKey, 0);
        }

        /// <summary>
        /// Names are stored as one string with each name wrapped in commas, like ",cup,,key,".
        /// Wrapping stops "cup" from matching inside "teacup". With ",cup," stored and the list
        /// [cup, key], only ",key," is appended and the count rises by 1. The check uses the string
        /// read before the loop, so a name repeated in the same list is appended and counted twice.
        /// </summary>
        public static void SetPlayedItemsForLevel(int levelNum, List<String> listOfItemsNames)
        {
            String PlayedTailKey = "PlayedItems_" + levelNum.ToString();
            String PlayedItemsCountTailKey = "PlayedItemsCount_" + levelNum.ToString();

            String storedItemsNames = PlayerPrefs.GetString(PlayedTailKey);

            int itemsCount = 0;
            StringBuilder newPrefsItemsNames = new StringBuilder();
            for (int i = 0; i < listOfItemsNames.Count; ++i)
            {
                if (!storedItemsNames.Contains("," + listOfItemsNames[i] + ","))
                {
                    newPrefsItemsNames.Append("," + listOfItemsNames[i] + ",");
                    ++itemsCount;
                }
            }

            String newStoreItemsNames = newPrefsItemsNames.ToString();
            Debug.Log("saved played items: " + newStoreItemsNames);
            PlayerPrefs.SetString(PlayedTailKey, PlayerPrefs.GetString(PlayedTailKey) + newStoreItemsNames);
            PlayerPrefs.SetInt(PlayedItemsCountTailKey, PlayerPrefs.GetInt(PlayedItemsCountTailKey) + itemsCount);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Splitting on commas and dropping empty entries turns ",cup,,key," into [cup, key]; a
        /// level with no key gives an empty list.
        /// </summary>
        public static List<String> GetPlayedItemsForLevel(int levelNum)
        {
            List<string> array = new List<string>();

            String PlayedTailKey = "PlayedItems_" + levelNum.ToString();
            if (PlayerPrefs.HasKey(PlayedTailKey))
            {
                String storedItemsNames = PlayerPrefs.GetString(PlayedTailKey);

                String[] itemsNames = storedItemsNames.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

                array.AddRange(itemsNames);
            }

            return array;
        }

        /// <summary>
        /// A missing key reads as 0. Reaching 3 stars for the first time increments
        /// AchivMaxStarsLevels through Instance, so Awake must have run. Stars only go up: with 2
        /// stored, 3 is saved and counts, a later 3 doesn't count again, and 1 changes nothing.
        /// </summary>
        public static void SetStarsForLevel(int levelNum, int stars)
        {
            int storedStars = PlayerPrefs.GetInt("Stars_L" + levelNum.ToString());
            if (storedStars != 3 && stars == 3)
            {
                Instance.AchivMaxStarsLevels++;
            }

            if (storedStars < stars)
            {
                PlayerPrefs.SetInt("Stars_L" + levelNum.ToString(), stars);
                PlayerPrefs.Save();
            }


        }

        /// <summary>
        /// Returns 0 for a level that never received stars.
        /// </summary>
        public static int GetStarsForLevel(int levelNum)
        {
            return PlayerPrefs.GetInt("Stars_L" + levelNum.ToString());
        }

        public static bool ShowHintForLevel(string levelName)
        {
            if (HideHintList.Contains(levelName))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// An unknown name logs an error and returns a new LevelParameters with all four values -1,
        /// so callers must handle that result.
        /// </summary>
        public static LevelParameters getLevelParameters(string levelName)
        {
            LevelParameters levelParams = null;
            if (!(LevelsData.TryGetValue(levelName, out levelParams)))
            {
                NortevikUtils.NortevikDebugError("NORTEVIK AppController : getLevelParameters failed to load params for level \"" + levelName + "\"");
                levelParams = new LevelParameters(-1, -1, -1, -1);
            }

            return levelParams;
        }

        /// <summary>
        /// Maps the level table's indices 1 to 31 to scene names. Any other index, including 0 or
        /// negatives, falls through to the default.
        /// </summary>
        public static string GetLevelNameByIndex(int index)
        {
            string name = null;
            switch (index)
            {
                case 1:
                    name = "LevelHall";
                    break;
                case 2:
                    name = "LevelRoom";
                    break;
                case 3:
                    name = "LevelRoom2";
                    break;
                case 4:
                    name = "LockHidding";
                    break;
                case 5:
                    name = "Hidding";
                    break;
                case 6:
                    name = "LevelLock";
                    break;
                case 7:
                    name = "LevelLibrary";
                    break;
                case 8:
                    name = "Switchboard";
                    break;
                case 9:
                    name = "Basement_light";
                    break;
                case 10:
                    name = "LevelGarden";
                    break;
                case 11:
                    name = "LevelBench";
                    break;
                case 12:
                    name = "LevelStation";
                    break;
                case 13:
                    name = "LevelLockbox";
                    break;
                case 14:
                    name = "PortPuzzle";
                    break;
                case 15:
                    name = "LevelPort";
                    break;
                case 16:
                    name = "LevelCard";
                    break;
                case 17:
                    name = "Hangar";
                    break;
                case 18:
                    name = "Hangar_diff";
                    break;
                case 19:
                    name = "Airplane";
                    break;
                case 20:
                    name = "ShopPuzzle";
                    break;
                case 21:
                    name = "Shop";
                    break;
                case 22:
                    name = "Keys";
                    break;
                case 23:
                    name = "Bungalo";
                    break;
                case 24:
                    name = "LevelMap";
                    break;
                case 25:
                    name = "Lock";
                    break;
                case 26:
                    name = "Well";
                    break;
                case 27:
                    name = "LockTemple";
                    break;
                case 28:
                    name = "Corridor";
                    break;
                case 29:
                    name = "Gate";
                    break;
                case 30:
                    name = "LockElephant";
                    break;
                case 31:
                    name = "Temple";
                    break;
                // Same name as index 1, which is why LevelsData keys must stay within the explicit
                // cases.
                default:
                    name = "LevelHall";
                    break;
            }
            return name;
        }
    }
}

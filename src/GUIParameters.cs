/*
 * Measures the display once in Awake and publishes derived layout values. These are physical size
 * from Android display metrics, a tablet flag from the diagonal, text sizes, a zoom limit, and a
 * main panel height scaled from a design height. ASPECT relates that panel height to
 * GuiNativeSize, which must already be assigned when Awake runs. Every frame, outside full screen,
 * the window is kept at least 640 by 480.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIParameters : MonoBehaviour 
{

	float _DPI;
	float _ScreenWidth;
	float _ScreenHeight;
	float _ScreenWidthInInchs;
	float _ScreenHeightInInchs;
	float diagonalInInches;
	float _MainPanelHeight;
	float _ASPECT;
	bool _IsTablet;
	uint _StringsCount;
    public static float MinZoom = 0.85f;
    /// <summary>
    /// Static and shared by every reader; InitGUIParameters overwrites MaxZoom with 2 for tablets
    /// or 3 for phones, so the last initialized instance decides it.
    /// </summary>
    public static float MaxZoom = 2.0f;

    bool _fullScreenAdjusted;
	bool _fullScreenMode;
	bool _firstCheck;

    float _TextMinHorizontalSpacing = 0;
    float _TextMinVerticalSpacing = 0;

    /// <summary>
    /// Diagonal in inches at or above which the device counts as a tablet. For example, 1080x1920
    /// px at 400 DPI gives 2.7 by 4.8 inches, a diagonal of about 5.507, so it is a tablet.
    /// </summary>
    public readonly float TABLET_MIN_DIAGONAL = 5.5f;
	public readonly float TABLET_DESIGNED_HEIGHT = 768f;
	public readonly float PHONE_DESIGNED_HEIGHT = 320f;

	/// <summary>
	/// Panel heights in design pixels, scaled by the real screen height over the matching designed
	/// height in CalculateMainPanelHeight.
	/// </summary>
	public float TabletGUIHeight = 143.0f;
	public float PhoneGUIHeight = 67.0f;

    public float PhoneLevelInitScale = 1.15f;

    public Vector2 GuiNativeSize;


    public float DPI { get { return _DPI; } }
	public float ScreenWidth { get { return _ScreenWidth; } }
	public float ScreenHeight { get { return _ScreenHeight; } }
	public float ScreenWidthInInchs { get { return _ScreenWidthInInchs; } }
	public float ScreenHeightInInchs { get { return _ScreenHeightInInchs; } }
	public float ScreenDiagonalInInchs { get { return diagonalInInches; } }
	public float MainPanelHeight { get { return _MainPanelHeight; } }
	public float ASPECT{ get{ return _ASPECT;}}
	public bool IsTablet { get { return _IsTablet; } }
	public uint StringsCount { get { return _StringsCount; } }
    public float TextMinHorizontalSpacing {
        get {
            return _TextMinHorizontalSpacing;
        }
        set
        {
            _TextMinHorizontalSpacing = value;
        }
    }
    public float TextMinVerticalSpacing
    {
        get
        {
            return _TextMinVerticalSpacing;
        }
        set
        {
            _TextMinVerticalSpacing = value;
        }
    }

    public TextParameters TextParams;
    public Timings Timings;

	void Awake () 
	{
		_firstCheck = true;
		_fullScreenAdjusted = false;
		InitGUIParameters ();
	}
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		Recheck ();
	}

	/// <summary>
	/// Raises only the undersized dimension of a windowed player, so 800x400 becomes 800x480.
	/// Full-screen mode is left untouched.
	/// </summary>
	public bool Recheck()
	{
		if (!Screen.fullScreen) 
		{
			int newWidth = Screen.width;
			int newHeight = Screen.height;
			bool changed = false;
			
			if (Screen.width < 640) {
				newWidth = 640;
				changed = true;
			}
			if (Screen.height < 480) {
				newHeight = 480;
				changed = true;
			}
			
			if (changed) {
				Screen.SetResolution (newWidth, newHeight, false);	
			}
		}
		return false;
	}

	private void InitGUIParameters()
	{

		_fullScreenMode = Screen.fullScreen;

		// DPI must be read first because every inch value below divides by it.
		_DPI = GetDPI();
		_ScreenWidth = Screen.width;
		_ScreenHeight = Screen.height;
		_ScreenWidthInInchs = Screen.width / DPI;
		_ScreenHeightInInchs = Screen.height / DPI;
		diagonalInInches = Mathf.Sqrt(Mathf.Pow(ScreenWidthInInchs, 2) + Mathf.Pow(ScreenHeightInInchs, 2));
		Handheld.SetActivityIndicatorStyle (AndroidActivityIndicatorStyle.Large);
		Timings = new Timings ();
		TextParams = new TextParameters ();
		// Tablets get two strings and MaxZoom 2, phones get one string and MaxZoom 3. TextParams
		// is a struct field, so calling its init method on the field fills it in place.
		if (diagonalInInches >= TABLET_MIN_DIAGONAL) 
		{
			_IsTablet = true;
			_StringsCount = 2;
			MaxZoom = 2.0f;
            this.TextParams.initForTablets();
		} else 
		{
			_IsTablet = false;
			_StringsCount = 1;
			MaxZoom = 3.0f;
            this.TextParams.initForPhones();
        }

		// Order matters, because CalculateASPECT reads the panel height computed just before it.
		CalculateMainPanelHeight ();
		CalculateASPECT ();


		Debug.Log ("NORTEVIK GUIParameters : InitGUIParameters \n" + ToString());

	}

	private void CalculateASPECT()
	{
		// Ratio of the scaled panel height to the native GUI height. A zero GuiNativeSize.y gives
		// infinity or NaN under float division.
		_ASPECT = _MainPanelHeight / GuiNativeSize.y;

	}

	float GetDPI()
	{
		AndroidJavaClass actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject actObject = actClass.GetStatic<UnityEngine.AndroidJavaObject>("currentActivity");
		AndroidJavaObject metrics = new AndroidJavaObject("android.util.DisplayMetrics");
		actObject.Call<AndroidJavaObject>("getWindowManager").Call<AndroidJavaObject>("getDefaultDisplay").Call("getMetrics", metrics);
		// Averages horizontal and vertical DPI from Android DisplayMetrics, reached through the
		// current Unity activity's window manager and default display.
		return (metrics.Get<float>("xdpi") + metrics.Get<float>("ydpi"))* 0.5f;

	}

	private void CalculateMainPanelHeight()
	{
		// Scales the design panel height by screen height. A 1080-pixel phone screen gives 1080 *
		// 67 / 320 = 226.125, and a 1536-pixel tablet gives 1536 * 143 / 768 = 286.
		if (_IsTablet) 
		{
			_MainPanelHeight = _ScreenHeight * TabletGUIHeight / TABLET_DESIGNED_HEIGHT;
		} else 
		{
			_MainPanelHeight = _ScreenHeight * PhoneGUIHeight / PHONE_DESIGNED_HEIGHT;
		}
	}

	private void AdjustFullScreenMode()
	{
		// Targets the last entry of Screen.resolutions and reapplies it in full screen on the
		// first call, or whenever the current size differs.
		Resolution[] resolutions = Screen.resolutions;
		Resolution maxRes = resolutions[resolutions.Length-1];
		if (Screen.width != maxRes.width || Screen.height != maxRes.height || _firstCheck) 
		{
			_fullScreenAdjusted = true;
			NortevikUtils.NortevikDebugOut("TIMETRAP: AdjustFullScreenMode " + maxRes.width.ToString() + " : " + maxRes.height.ToString());
			Screen.SetResolution(maxRes.width, maxRes.height, true);
			_firstCheck = false;
		}

	}

	private void AdjustWindowedMode()
	{
		int height = Screen.height;
		int width = Screen.width;

		// Picks a window size from the monitor's current resolution in tiers. A 1920x1080 monitor
		// fails the 1100-height tier and gets 1080x800, while below 800 pixels the window becomes
		// 480 wide and 640 tall.
		if (Screen.currentResolution.height >= 1100 && Screen.currentResolution.width >= 1500) 
		{
			height = 1000;
			width = 1350;
		} else if (Screen.currentResolution.height >= 900) 
		{
			height = 800;
			width = 1080;
		} else if (Screen.currentResolution.height >= 800) 
		{
			height = 768;
			width = 1024;
		} else 
		{
			width = 480;
			height = 640;
		}
		Screen.SetResolution (width, height, false);
	}

	public override string ToString ()
	{
		string s;
		s = "GUIParameters:\nDPI: " + _DPI + "\nW+H: (" + _ScreenWidth + ":" + _ScreenHeight + ")\nW " + 
			_ScreenWidthInInchs + " inches\nH " + _ScreenHeightInInchs + " inches" + "\nDiagonal " + diagonalInInches + " inches\nIsTablet: " + _IsTablet + "\nMainPanelHeight: " + 
				_MainPanelHeight + "\nASPECT: " + _ASPECT + "\n";
		return s;
	}
}

/// <summary>
/// Font path and text sizes per device class. Phones differ from tablets only in larger word text
/// (30 vs 20) and smaller dialog button text (18 vs 20).
/// </summary>
public struct TextParameters
{
    public string DefaultFont;
    public Color DefaultTextColor;

    public int ScopeSize;
    public int WordsTextSize;
    public int TaskPanelTextSize;
    public int DownMessageTextSize;
    public int HintTimerSize;
    public int HolderScoreSize;
    public int HolderMultiSize;
    public int DialogOkTextSize;
    public int DialogCancelTextSize;
    public int DialogStr1Size;
    public int DialogStr2Size;
    public int FirstScreenTextSize;

    public void initForPhones()
    {
        DefaultFont = "Fonts/NotoSans-Regular";
        // Near-white tint with full red and green and blue at 224/255.
        DefaultTextColor = new Color(1f, 1f, 224f / 255f, 1f);

        ScopeSize = 20;
        WordsTextSize = 30;
        TaskPanelTextSize = 20;
        DownMessageTextSize = 30;
        HintTimerSize = 24;
        HolderScoreSize = 18;
        HolderMultiSize = 16;
        DialogOkTextSize = 18;
        DialogCancelTextSize = 18;
        DialogStr1Size = 18;
        DialogStr2Size = 18;
        FirstScreenTextSize = 16;
    }

    public void initForTablets()
    {
        DefaultFont = "Fonts/NotoSans-Regular";
        DefaultTextColor = new Color(1f, 1f, 224f/255f, 1f);

        ScopeSize = 20;
        WordsTextSize = 20;
        TaskPanelTextSize = 20;
        DownMessageTextSize = 30;
        HintTimerSize = 24;
        HolderScoreSize = 18;
        HolderMultiSize = 16;
        DialogOkTextSize = 20;
        DialogCancelTextSize = 20;
        DialogStr1Size = 18;
        DialogStr2Size = 18;
        FirstScreenTextSize = 16;
    }
}

public class Timings
{
    public float MenuSpeed = 2000.0f;
    public float PuzzleRotationAngleSpeed = 6f;
}

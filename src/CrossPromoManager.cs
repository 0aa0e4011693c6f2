/*
 * Picks one promoted app ID from a remotely configured list and shows a promo dialog for it,
 * keeping its history in PlayerPrefs. Start launches WaitToStart, which calls GetPackageID. That
 * method applies session-count and time gates, reorders candidates with ArrangeIDs, skips
 * installed apps via IsAppInstalled and sets currentPromoID, which SetupPromoGraphics and
 * PressPromoButton then read. The PlayerPrefs keys "OpenedPromoIDs", "TimeFromLastPromo" and
 * "SessionsFromLastPromo" carry state across sessions, and ResetPromoTimer clears the gates
 * whenever an ID is picked. Both buttons start the panel fade and deactivate the object half a
 * second later.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CrossPromoManager : MonoBehaviour {

	public GameObject promoImage;               // image for promo
	public Sprite[] promoGraphics;              // graphics list of promoting games

	/// <summary>
	/// Set only by GetPackageID when it returns true; read afterwards to choose the sprite and
	/// build the store URL.
	/// </summary>
	private string currentPromoID;              // bundle ID of current promo game
	/// <summary>
	/// Set before GetPackageID runs in the main menu, where it bypasses the start-session gate and
	/// the between-promo interval gate.
	/// </summary>
	private bool isMainMenu;

	// Use this for initialization
	void Start ()
	{
		// The check runs as a coroutine so it can wait a few frames before reading scene and
		// controller state.
		StartCoroutine(WaitToStart());
	}

	/// <summary>
	/// Show promo image if needed
	/// </summary>
	private IEnumerator WaitToStart()
	{
		// Two physics steps pass before the scene name and AppController values are read.
		yield return new WaitForFixedUpdate();
		yield return new WaitForFixedUpdate();

		// Both branches act the same when a promo is found. They differ only on failure: outside
		// the main menu, PremenuManager is first told it may skip on.
		if (SceneManager.GetActiveScene().name == "MainMenu") {
			isMainMenu = true;
			if (GetPackageID ()) {
				// Contains is a substring test on the comma-joined history, so an ID that is part
				// of a longer stored ID counts as already recorded.
				if (!PlayerPrefs.GetString ("OpenedPromoIDs").Contains (currentPromoID)) {
					PlayerPrefs.SetString ("OpenedPromoIDs", PlayerPrefs.GetString ("OpenedPromoIDs") + currentPromoID + ",");
				}
				SetupPromoGraphics ();
				// The dialog is the parent of promoImage, so activating that parent shows the
				// whole panel.
				promoImage.transform.parent.gameObject.SetActive (true);
				this.gameObject.GetComponent<PanelFadeAnimationScript> ().enabled = true;
			}
			else {
				this.gameObject.SetActive (false);
			}
		} else {
			if (GetPackageID ()) {
				if (!PlayerPrefs.GetString ("OpenedPromoIDs").Contains (currentPromoID)) {
					PlayerPrefs.SetString ("OpenedPromoIDs", PlayerPrefs.GetString ("OpenedPromoIDs") + currentPromoID + ",");
				}
				SetupPromoGraphics ();
				promoImage.transform.parent.gameObject.SetActive (true);
				this.gameObject.GetComponent<PanelFadeAnimationScript> ().enabled = true;
			} else {
				Camera.main.GetComponent<PremenuManager> ().SetReadyToSkip (true);
				this.gameObject.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Press close button and do not show it anymore
	/// </summary>
	public void PressCloseButton()
	{
		// hidePanel starts the fade, and CloseDialog deactivates the object afterwards; in build
		// index 0, PremenuManager is released to continue.
		this.gameObject.GetComponent<PanelFadeAnimationScript> ().hidePanel = true;
		StartCoroutine(CloseDialog());
		if (SceneManager.GetActiveScene().buildIndex == 0) {
			Camera.main.GetComponent<PremenuManager> ().SetReadyToSkip (true);
		}
	}

	/// <summary>
	/// Press accept button to open store with rate
	/// </summary>
	public void PressPromoButton()
	{
		string rateURL = string.Empty;

		// The store URI scheme depends on the Android sub-platform. Any other sub-platform leaves
		// rateURL empty, so only the error is logged while the dialog still closes.
		if (lannebex.domain.AppController.Instance.subPlatform.Equals (AndroidSubPlatform.GooglePlay)) {
			rateURL = "market://details?id=" + currentPromoID;
		}
		else if (lannebex.domain.AppController.Instance.subPlatform.Equals (AndroidSubPlatform.SamsungGalaxyApps)) {
			rateURL = "samsungapps://ProductDetail/" + currentPromoID;
		}
		else if (lannebex.domain.AppController.Instance.subPlatform.Equals (AndroidSubPlatform.Amazon)) {
			rateURL = "amzn://apps/android?p=" + currentPromoID;
		}
		else if (lannebex.domain.AppController.Instance.subPlatform.Equals (AndroidSubPlatform.AmazonUnderground)) {
			rateURL = "amzn://apps/android?p=" + currentPromoID;
		}
		if (!string.IsNullOrEmpty (rateURL)) {
			NortevikUtils.NortevikDebugOut ("Open rate url: " + rateURL);
			Application.OpenURL(rateURL);
		}
		else {
			NortevikUtils.NortevikDebugOut ("ERROR:: no url to open");
		}

		this.gameObject.GetComponent<PanelFadeAnimationScript> ().hidePanel = true;
		StartCoroutine(CloseDialog());
		if (SceneManager.GetActiveScene().buildIndex == 0) {
			Camera.main.GetComponent<PremenuManager> ().SetReadyToSkip (true);
		}
	}

	/// <summary>
	/// Found right packageID which hasn't been opened by user before
	/// </summary>
	public bool GetPackageID()
	{
		// Seeds the timestamp on first run so the DateTime.Parse in the interval gate always has a
		// value.
		if (!PlayerPrefs.HasKey ("TimeFromLastPromo")) {
			PlayerPrefs.SetString ("TimeFromLastPromo", System.DateTime.Now.ToString ());
		}
			
		// int.Parse throws if the remote tag value is not an integer.
		if (lannebex.domain.AppController.Instance.SessionCount >= int.Parse (lannebex.domain.AppController.Instance.TAGsManager.getTAGsValue (TAGsManager.promo_startPromoSessionCount))
			|| isMainMenu) {
			Debug.Log ("SessionCount > promo_startPromoSessionCount = " + int.Parse (lannebex.domain.AppController.Instance.TAGsManager.getTAGsValue (TAGsManager.promo_startPromoSessionCount)));

			// promo_sessionsBetweenPromo
			if (PlayerPrefs.GetInt ("SessionsFromLastPromo") < 
				int.Parse (lannebex.domain.AppController.Instance.TAGsManager.getTAGsValue (TAGsManager.promo_sessionsBetweenPromo))) {

				// promo_timeBetweenPromo
				System.TimeSpan lastPromoTime = System.DateTime.Now.Subtract(System.DateTime.Parse (PlayerPrefs.GetString ("TimeFromLastPromo")));
				// Suppresses the promo only when every condition holds: fewer than
				// promo_sessionsBetweenPromo sessions and fewer than promo_timeBetweenPromo hours
				// since the last one, SessionCount strictly above the start count, and not in the
				// main menu. Example: limit 3, counter 1, 2 hours against 24 gives a counter of 2
				// and false.
				if ((float)lastPromoTime.TotalHours < 
					float.Parse(lannebex.domain.AppController.Instance.TAGsManager.getTAGsValue(TAGsManager.promo_timeBetweenPromo), 
						System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture) &&
					lannebex.domain.AppController.Instance.SessionCount > int.Parse (lannebex.domain.AppController.Instance.TAGsManager.getTAGsValue (TAGsManager.promo_startPromoSessionCount)) &&
					!isMainMenu) {
					Debug.Log (PlayerPrefs.GetInt ("SessionsFromLastPromo") + " = SessionsFromLastPromo ? promo_sessionsBetweenPromo = " + int.Parse (lannebex.domain.AppController.Instance.TAGsManager.getTAGsValue (TAGsManager.promo_sessionsBetweenPromo)));
					Debug.Log ((float)System.DateTime.Now.Subtract (System.DateTime.Parse (PlayerPrefs.GetString ("TimeFromLastPromo"))).TotalHours + " = TimeFromLastPromo ? promo_timeBetweenPromo = " + 
						float.Parse(lannebex.domain.AppController.Instance.TAGsManager.getTAGsValue(TAGsManager.promo_timeBetweenPromo), 
						System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture));
					// The counter grows only on suppressed sessions; ResetPromoTimer sets it back
					// to 0.
					PlayerPrefs.SetInt ("SessionsFromLastPromo", PlayerPrefs.GetInt ("SessionsFromLastPromo") + 1);
					return false;
				}
			}

			// IDs may be separated by commas or semicolons, and empty entries are dropped before
			// ArrangeIDs puts recently opened ones last.
			string[] packageID = ArrangeIDs(lannebex.domain.AppController.Instance.TAGsManager.getTAGsValue(TAGsManager.promo_applicationIDForPromo).Split ( new string[]{ "," , ";" }, System.StringSplitOptions.RemoveEmptyEntries));
			if (packageID.Length > 0) {
				Debug.Log ("packageID.Length = " + packageID.Length + "; packageID : " + packageID);
				string delayedID = string.Empty;
				// The first ID that has no PlayerPrefs key of its own name and is not installed
				// wins at once. The first keyed, uninstalled ID is kept as a fallback, and
				// installed IDs are skipped.
				for (int i = 0; i < packageID.Length; i++) {
					if (PlayerPrefs.HasKey (packageID [i]) && !IsAppInstalled (packageID [i])) {
						Debug.Log ("packageID[" + i + "] = " + packageID [i] + " has been shown before");
						if (delayedID == string.Empty) {
							delayedID = packageID [i];
						}
					} else if (!PlayerPrefs.HasKey (packageID [i]) && !IsAppInstalled (packageID [i])) {
						Debug.Log ("packageID[" + i + "] = " + packageID [i] + " hasn't been shown before" +
							"\nshow promo for " + packageID [i]);
						currentPromoID = packageID [i];
						ResetPromoTimer ();
						return true;
					} else if (IsAppInstalled (packageID [i])) {
						Debug.Log ("packageID[" + i + "] = " + packageID [i] + " has been already installed");
						continue;
					}
				}
				// Reached only when no fresh ID exists; the remembered fallback is shown instead,
				// or false is returned if every ID is installed.
				if (delayedID != string.Empty) {
					Debug.Log ("show promo for delayedID = " + delayedID);
					currentPromoID = delayedID;
					ResetPromoTimer ();
					return true;
				} else {
					return false;
				}
			} else {
				return false;
			}
		} else {
			Debug.Log ("SessionCount < promo_startPromoSessionCount = " + int.Parse (lannebex.domain.AppController.Instance.TAGsManager.getTAGsValue (TAGsManager.promo_startPromoSessionCount)));
			return false;
		}
	}

	/// <summary>
	/// Moves each ID found in the "OpenedPromoIDs" history to the end of the array, in history
	/// order, shifting later entries left in place. Example: list [A,B,C] with history "A,C," gives
	/// [B,C,A] and then [B,A,C]. History IDs that are not in the list are ignored.
	/// </summary>
	private string[] ArrangeIDs (string[] listOfIDs)
	{
		string[] lastOpenedPromoIDs = PlayerPrefs.GetString ("OpenedPromoIDs").Split (new string[]{ "," }, System.StringSplitOptions.RemoveEmptyEntries);
		if (lastOpenedPromoIDs.Length > 0) {
			for (int i = 0; i < lastOpenedPromoIDs.Length; i++) {
				for (int j = 0; j < listOfIDs.Length; j++) {
					if (lastOpenedPromoIDs [i] == listOfIDs [j]) {
						for (int k = j; k < listOfIDs.Length; k++) {
							if (k + 1 < listOfIDs.Length) {
								listOfIDs [k] = listOfIDs [k + 1];
							}
						}
						listOfIDs [listOfIDs.Length - 1] = lastOpenedPromoIDs [i];
						break;
					}
				}
			}
		}
		return listOfIDs;
	}

	/// <summary>
	/// Restarts both gates, the hour count from now and the session count from 0.
	/// </summary>
	private void ResetPromoTimer()
	{
		PlayerPrefs.SetString ("TimeFromLastPromo", System.DateTime.Now.ToString ());
		PlayerPrefs.SetInt ("SessionsFromLastPromo", 0);
	}

	/// <summary>
	/// Uses the Android PackageManager through JNI. A non-null launch intent for the package counts
	/// as installed, and an exception is logged and treated as not installed.
	/// </summary>
	public bool IsAppInstalled (string bundleID) 
	{
		AndroidJavaClass up = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject> ("currentActivity");
		AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject> ("getPackageManager");
		Debug.Log (" ********LaunchOtherApp ");
		AndroidJavaObject launchIntent=null;
		try{
			launchIntent = packageManager.Call <AndroidJavaObject>("getLaunchIntentForPackage",bundleID);
		}
		catch(System.Exception e){
			Debug.Log ("exception"+ e.Message);
		}
		if (launchIntent!=null)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Determine picture for promo dialog
	/// </summary>
	private void SetupPromoGraphics()
	{
		// Maps known IDs to promoGraphics indices 0 to 4, so the array needs five entries. An
		// unknown ID leaves the sprite unchanged.
		switch (currentPromoID) {
		case "com.zenvozo.timetrap":
			promoImage.GetComponent<Image> ().sprite = promoGraphics [0];
			break;
		case "com.zenvozo.holmes":
			promoImage.GetComponent<Image> ().sprite = promoGraphics [1];
			break;
		case "com.zenvozo.zombies":
			promoImage.GetComponent<Image> ().sprite = promoGraphics [2];
			break;
		case "com.zenvozo.hiddenobjectgames.loveromance":
			promoImage.GetComponent<Image> ().sprite = promoGraphics [3];
			break;
		case "com.zenvozo.80days":
			promoImage.GetComponent<Image> ().sprite = promoGraphics [4];
			break;
		}
	}

	/// <summary>
	/// Maps an ID to a Windows Store product URI, or returns an empty string for an unknown ID.
	/// </summary>
	private string GetPromoUrl(string currentPromoID)
	{
		string promoURL = string.Empty;
		switch (currentPromoID) {
		case "com.zenvozo.timetrap":
			promoURL = "ms-windows-store://pdp/?productid=9nblggh5l0nh";
			break;
		case "com.zenvozo.holmes":
			promoURL = "ms-windows-store://pdp/?productid=9nn5hk4jp9sv";
			break;
		case "com.zenvozo.zombies":
			promoURL = "ms-windows-store://pdp/?productid=9n4740mmr9kq";
			break;
		case "com.zenvozo.hiddenobjectgames.loveromance":
			promoURL = "ms-windows-store://pdp/?productid=9ncmwzw7fts1";
			break;
		case "com.zenvozo.hiddenobjectadventure.aroundtheworld":
			promoURL = "ms-windows-store://pdp/?productid=9p4rs186113m";
			break;
		}
		return promoURL;
	}

	/// <summary>
	/// Close promo dialog
	/// </summary>
	private IEnumerator CloseDialog()
 	{
		// The object is deactivated half a second after hidePanel was set.
		yield return new WaitForSeconds (0.5f);
		this.gameObject.SetActive (false);
		yield return null;
	}
}

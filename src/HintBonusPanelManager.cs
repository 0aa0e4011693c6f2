/*
 * Shows a cross-promotion panel that offers one game from a fixed list of store IDs and rewards
 * the player for tapping download. Awake builds the candidate list, whose order depends on the
 * active scene, and drops IDs saved in the "DownloadedGamesID" PlayerPrefs entry. It then picks
 * the first candidate with no Android launch intent, sets the icon, title and description, and
 * chooses the reward from the scene or the two inspector flags. DownloadButton opens the store
 * page for the current sub-platform, logs analytics, grants the reward and appends the ID to the
 * saved list so that game is skipped next time. Leaving goes through NoButton on the end screen,
 * which moves to the next scene, and through CloseButton elsewhere, which re-enables clicking and
 * destroys the panel.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using UnityEngine.UI;

using DG.Tweening;

using lannebex.domain;

using Fabric.Answers;

public class HintBonusPanelManager : MonoBehaviour
{
	
	public GameObject titleText;
	public GameObject description1Text;
	public GameObject iconImage;
	
	/// <summary>
	/// SetupPromoGraphics reads this array by fixed indexes 0 to 9, so it needs ten sprites in that
	/// order or the matching promo throws.
	/// </summary>
	public Sprite[] iconSprites;
	
	/// <summary>
	/// Applied in Awake after the scene-based choice, so they override it; if both are set, the
	/// instant hint wins.
	/// </summary>
	public bool showInstantHintBonusDialog;
	public bool showPhotoHintBonusDialog;
	
	
	UnityEngine.UI.Text titleTextText;
	UnityEngine.UI.Text description1TextText;
	
	/// <summary>
	/// Store ID chosen in Awake and used for the link, icon, title and saved list; it stays null
	/// when every candidate is already saved or installed.
	/// </summary>
	private string currentPromoID;
  
	/// <summary>
	/// Reward purchase ID compared in DownloadButton; if neither the scene nor a flag sets it, no
	/// reward is granted and no ID is saved.
	/// </summary>
	private string itemID;
  
	/// <summary>
	/// True when an object named "EndScreen" exists at Awake; it decides whether leaving advances
	/// the scene or only closes the panel.
	/// </summary>
	private bool isEndscreenDialog;
	
	// Use this for initialization
	void Awake () 
	{
		// checking if it is endscreen offer
		if(GameObject.Find("EndScreen") != null)
		{
			isEndscreenDialog = true;
		}
		
		// Blocks clicks elsewhere while the panel is up; CloseButton lifts the block.
		AppController.IgnoreClicking(true);
		
		// getting id of downloaded games
		// any new app MUST BE added here to show offer only once
    
        
		List<string> allGames;
		
		// Comma-separated IDs written by DownloadButton, which has already rewarded those games.
		string[] downloadedGames = PlayerPrefs.GetString("DownloadedGamesID").Split(',');

		// Both lists hold the same IDs and differ only in which of the first two comes first, so
		// that game is offered first in the scene with build index 7.
		if(SceneManager.GetActiveScene().buildIndex == 7){
		  allGames = new List<string> (new string[] 
		    {
		      "com.zenvozo.seekandfind.aliceinwonderland", 
				"com.zenvozo.find.objects.photohunt",
				"com.zenvozo.hiddenitems.alicethroughthelookingglass",
				"com.zenvozo.hiddenobjectsfairytale.beauty",
				"com.zenvozo.hiddenobjectgames.loveromance",
				"com.zenvozo.holmes",
				"com.zenvozo.hiddenobjectadventure.aroundtheworld",
				"com.zenvozo.zombies",
				"com.zenvozo.timetrap"			  
		    });
		}else{
		  allGames = new List<string> (new string[] 
		    { 
		      "com.zenvozo.find.objects.photohunt",
		      "com.zenvozo.seekandfind.aliceinwonderland", 
				"com.zenvozo.hiddenitems.alicethroughthelookingglass",
				"com.zenvozo.hiddenobjectsfairytale.beauty",
				"com.zenvozo.hiddenobjectgames.loveromance",
				"com.zenvozo.holmes",
				"com.zenvozo.hiddenobjectadventure.aroundtheworld",
				"com.zenvozo.zombies",
				"com.zenvozo.timetrap"			  
		    });
		}
          // Removing saved IDs means each game is offered and rewarded at most once.
          foreach (var game in downloadedGames)
          {
            allGames.Remove(game);
          }
    
		// The first candidate that is not installed wins. An installed one resets currentPromoID
		// to null, so if the loop ends without break the result is null. Example: if candidates 0
		// and 1 are installed and 2 is not, index 2 is offered.
		for (int i = 0; i < allGames.Count; i++) 
		{
			currentPromoID = allGames[i];

			if(IsAppInstalled(currentPromoID))
			{
				currentPromoID = null;
			}else{
				break;
			}

		}
		
		// With a null ID no case matches and the icon keeps its prefab sprite.
		SetupPromoGraphics();
		
		// if current offer any of downloaded return
		if (currentPromoID == null)
		{			
			// if end screen hint bonus we click next scene
			if(isEndscreenDialog)
			{
				// With nothing to offer the panel leaves at once. Destroy is deferred to the end
				// of the frame, so the rest of Awake still runs.
				NoButton();
			}else{
				CloseButton();
			}
		}

		titleTextText = titleText.GetComponent<UnityEngine.UI.Text>();
		description1TextText = description1Text.GetComponent<UnityEngine.UI.Text>();
		// Scene-based default reward: build index 4 gives the fast hint and 7 the preview hint
		// pack. Index 33 only changes the description, so itemID stays null unless a flag sets it.
		if (SceneManager.GetActiveScene().buildIndex == 4)
		{
		  itemID = NortevikPurchasing.IapId_FastHint;
		}
		else if (SceneManager.GetActiveScene().buildIndex == 7)
		{
		  itemID = NortevikPurchasing.IapId_PreviewHintPack;
		}
		else if (SceneManager.GetActiveScene().buildIndex == 33)
		{
		  description1TextText.text = LanguageController.Instance.GetString("Have you enjoyed the game? Do not leave us! Download our new hit and have fun");
		}
		
		// The title is looked up as a localization key named after the chosen game.
		titleTextText.text = LanguageController.Instance.GetString(GetCurrentGameName());
		
		if(showInstantHintBonusDialog)
		{
			itemID = NortevikPurchasing.IapId_FastHint;
		}else if(showPhotoHintBonusDialog)
		{
			itemID = NortevikPurchasing.IapId_PreviewHintPack;
		}
		
		// This overwrites the text set for index 33 whenever a reward is chosen.
		if (itemID == NortevikPurchasing.IapId_FastHint)
		{
		  description1TextText.text = LanguageController.Instance.GetString("Just now! Download our new hit and get Instant Hint as a reward");
		}
		else if (itemID == NortevikPurchasing.IapId_PreviewHintPack)
		{
		  description1TextText.text = LanguageController.Instance.GetString("Just now! Download our new hit and get 10 x Preview Hints as a reward");
		}
	}
	
	public void DownloadButton()
	{
		// Without a network the reward is skipped, but the panel still leaves through the code at
		// the end of the method.
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			Debug.LogWarning("TIMETRAP ShopResiser : Network Not Reachable");
			AppController.Instance.DisplayDialog("Error", "No Internet connection!");
			
		}else{
			
			// Stays empty when the sub-platform matches none of the four cases; then nothing opens
			// and no reward is given.
			string promoLink = string.Empty;

			if (AppController.Instance.subPlatform.Equals(AndroidSubPlatform.GooglePlay))
			{
				promoLink = "market://details?id=" + currentPromoID;
			}
			else if (AppController.Instance.subPlatform.Equals(AndroidSubPlatform.SamsungGalaxyApps))
			{
				promoLink = "samsungapps://ProductDetail/" + currentPromoID;
            }
            else if (AppController.Instance.subPlatform.Equals(AndroidSubPlatform.Amazon))
            {
                promoLink = "amzn://apps/android?p=" + currentPromoID;
            }
			else if (AppController.Instance.subPlatform.Equals(AndroidSubPlatform.AmazonUnderground))
			{
				promoLink = "amzn://apps/android?p=" + currentPromoID;
			}

			if (!string.IsNullOrEmpty(promoLink))
			{
				NortevikUtils.NortevikDebugOut("Open rate url: " + promoLink);
				Application.OpenURL(promoLink);

				// The click is logged twice with the chosen ID: once to Unity Analytics and once
				// to Fabric Answers.
				string eventName = "Click in NewPromo";
                Dictionary<string, object> eventParameters = new Dictionary<string, object>();
                eventParameters.Add("game", currentPromoID );
				UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventParameters);
				
				//logging the fabric logs of the hintbonusdialogs
				eventName = "Open PhotoHintBonus dialog";
                eventParameters = new Dictionary<string, object>();
                eventParameters.Add("GameID", currentPromoID );
				Answers.LogCustom(eventName, eventParameters);


				// giving reward 
				if (itemID == NortevikPurchasing.IapId_FastHint) 
				{
					// If the hint cooldown timer is showing, it is hidden and its countdown
					// coroutines are stopped so the granted hint can be used at once.
					if (GameObject.Find("Hint/timer") != null) {
						GameObject.Find("Hint/timer").SetActive (false);
						GameButtonsPanel.Instance.StopsHintBlockTimer ();
						GameButtonsPanel.Instance.StopAllCoroutines ();
					}
					AppController.Instance.nortevikPlayer.FeatureFastHint = true;
					// The first ID is stored bare and later ones get a leading comma, matching the
					// Split in Awake; for example "a" becomes "a,b".
					if (PlayerPrefs.HasKey ("DownloadedGamesID")) 
					{
						PlayerPrefs.SetString ("DownloadedGamesID", PlayerPrefs.GetString ("DownloadedGamesID") + "," + currentPromoID);
					} else 
					{
						PlayerPrefs.SetString ("DownloadedGamesID", currentPromoID);
					}
				} 
				else if (itemID == NortevikPurchasing.IapId_PreviewHintPack) 
				{
					if (PlayerPrefs.HasKey ("DownloadedGamesID")) 
					{
						PlayerPrefs.SetString ("DownloadedGamesID", PlayerPrefs.GetString ("DownloadedGamesID") + "," + currentPromoID);
					} else 
					{
						PlayerPrefs.SetString ("DownloadedGamesID", currentPromoID);
					}
					// Ten preview hints, matching the amount promised in the description.
					AppController.Instance.nortevikPlayer.AddPreviewHint(10);	
				}

			}else{
				NortevikUtils.NortevikDebugOut("ERROR:: no url to open");
			}

		}
		
		// if end screen hint bonus we click next scene
	   	if(isEndscreenDialog)
	   	{
	    	// Runs on every path, whether or not a link was opened.
	    	NoButton();
		}else{
			CloseButton();
		}
		
	}
	
	/// <summary>
	/// Maps a store ID to its Windows store product page; IDs not listed give an empty string.
	/// </summary>
	private string GetPromoUrl(string currentPromoID)
	{
		string promoLink = string.Empty;

		switch (currentPromoID)
		{
      case "com.zenvozo.timetrap":
       promoLink = "ms-windows-store://pdp/?productid=9nblggh5l0nh"; 
        break;
			case "com.zenvozo.holmes": 
			 promoLink = "ms-windows-store://pdp/?productid=9nn5hk4jp9sv";
				break;
			case "com.zenvozo.zombies":
			 promoLink = "ms-windows-store://pdp/?productid=9n4740mmr9kq";
				break;
			case "com.zenvozo.hiddenobjectgames.loveromance":
			 	promoLink = "ms-windows-store://pdp/?productid=9ncmwzw7fts1";
				break;
			case "com.zenvozo.hiddenobjectadventure.aroundtheworld":
			 	promoLink = "ms-windows-store://pdp/?productid=9p4rs186113m";
				break;
			case "com.zenvozo.hiddenobjectsfairytale.beauty":
			    promoLink = "ms-windows-store://pdp/?productid=9nb0lt076vsq";
				break;
			case "com.zenvozo.hiddenitems.alicethroughthelookingglass":
			    promoLink = "ms-windows-store://pdp/?productid=9N4BB8920QBR";
				break;
			case "com.zenvozo.findthehiddenobjects.captainnemo":
				promoLink = "ms-windows-store://pdp/?productid=9P7HNCKZ1VC5";
				break;
			case "com.zenvozo.seekandfind.aliceinwonderland":
				promoLink = "ms-windows-store://pdp/?productid=9N1GZ74H6ZVG";
				break;
			case "com.zenvozo.sherlockholmes.trapforhunter":
				promoLink = "ms-windows-store://pdp/?productid=9PCBN3N55WZ2";
				break;
			case "com.zenvozo.find.objects.photohunt":
				promoLink = "ms-windows-store://pdp/?productid=9N22RQTJD0B3";
				break;


		}
		return promoLink;
	}
	
	/// <summary>
	/// Same mapping for the Mac App Store; it covers fewer IDs, and the others give an empty
	/// string.
	/// </summary>
	private string GetPromoUrlForMacOS(string currentPromoID)
	{
		// links to Mac App Store
		string promoLink = string.Empty;
		
		switch (currentPromoID)
		{
			case "com.zenvozo.timetrap":
				promoLink = "https://itunes.apple.com/us/app/time-trap-hidden-objects-game/id1143551615?mt=12";
				break;
			case "com.zenvozo.holmes": 
				promoLink = "https://itunes.apple.com/us/app/detective-sherlock-holmes-hidden-object-games/id1251328032?mt=12";
				break;
			case "com.zenvozo.zombies":
				promoLink = "https://itunes.apple.com/us/app/hidden-objects-zombies-escape/id1289199462?mt=12";
				break;
			case "com.zenvozo.hiddenobjectgames.loveromance":
			 	promoLink = "https://itunes.apple.com/us/app/romance-hidden-object-games/id1276494555?mt=12";
				break;
			case "com.zenvozo.hiddenobjectadventure.aroundtheworld":
			 	promoLink = "https://itunes.apple.com/us/app/around-the-world-in-80-days/id1302124359?mt=12";
				break;
			case "com.zenvozo.hiddenobjectsfairytale.beauty":
			    promoLink = "https://itunes.apple.com/us/app/beauty-and-the-beast-game/id1321882519?mt=12";
				break;
			case "com.zenvozo.hiddenitems.alicethroughthelookingglass":
			    promoLink = "https://itunes.apple.com/us/app/through-the-looking-glass-game/id1331858599?mt=12";
				break;
			case "com.zenvozo.findthehiddenobjects.captainnemo":
				promoLink = "https://itunes.apple.com/us/app/captain-nemo-hidden-objects/id1343095525?mt=12";
				break;
			case "com.zenvozo.seekandfind.aliceinwonderland":
				promoLink = "https://itunes.apple.com/us/app/alice-in-wonderland-games/id1356162026?mt=12";
				break;


		}
		return promoLink;
	}
	
	// use it to setup ui
	private void SetupPromoGraphics()
	{
		// Each known ID has a fixed sprite slot. A null or unlisted ID changes nothing.
		switch (currentPromoID)
		{
		  case "com.zenvozo.hiddenobjectgames.loveromance":
				iconImage.GetComponent<UnityEngine.UI.Image>().sprite = iconSprites[0];
		    break;
		  case "com.zenvozo.holmes":
				iconImage.GetComponent<UnityEngine.UI.Image>().sprite = iconSprites[1];
		    break;
		  case "com.zenvozo.zombies":
				iconImage.GetComponent<UnityEngine.UI.Image>().sprite = iconSprites[2];
		    break;
		  case "com.zenvozo.timetrap":
				iconImage.GetComponent<UnityEngine.UI.Image>().sprite = iconSprites[3];
		    break;
		  case "com.zenvozo.hiddenobjectadventure.aroundtheworld":
				iconImage.GetComponent<UnityEngine.UI.Image>().sprite = iconSprites[4];
		    break;
		  case "com.zenvozo.hiddenobjectsfairytale.beauty":
				iconImage.GetComponent<UnityEngine.UI.Image>().sprite = iconSprites[5];
		    break;
		  case "com.zenvozo.hiddenitems.alicethroughthelookingglass":
				iconImage.GetComponent<UnityEngine.UI.Image>().sprite = iconSprites[6];
		    break;
		  case "com.zenvozo.findthehiddenobjects.captainnemo":
				iconImage.GetComponent<UnityEngine.UI.Image>().sprite = iconSprites[7];
		    break;
		  case "com.zenvozo.seekandfind.aliceinwonderland":
				iconImage.GetComponent<UnityEngine.UI.Image>().sprite = iconSprites[8];
		    break;
		  case "com.zenvozo.find.objects.photohunt":
				iconImage.GetComponent<UnityEngine.UI.Image>().sprite = iconSprites[9];
		    break;

		}
	}
	
	// use it to translate ui
	private string GetCurrentGameName()
	{
		// Returns a localization key for the title; a null or unlisted ID falls back to the same
		// key as the first case.
		switch (currentPromoID)
		{
		  case "com.zenvozo.hiddenobjectgames.loveromance":
		    return "nortevik_name_CH";
		  case "com.zenvozo.holmes":
		    return "nortevik_name_JH";
		  case "com.zenvozo.zombies":
		    return "nortevik_name_HZ";
		  case "com.zenvozo.hiddenobjectadventure.aroundtheworld":
		    return "nortevik_name_AW";
		  case "com.zenvozo.timetrap":
		    return "nortevik_name_TT";
		  case "com.zenvozo.hiddenobjectsfairytale.beauty":
		    return "nortevik_name_BB";
		  case "com.zenvozo.hiddenitems.alicethroughthelookingglass":
		    return "nortevik_name_AG";
		  case "com.zenvozo.findthehiddenobjects.captainnemo":
		    return "nortevik_name_NM";
		  case "com.zenvozo.seekandfind.aliceinwonderland":
		    return "nortevik_name_AA";
		  case "com.zenvozo.find.objects.photohunt":
		    return "nortevik_name_PH";
		}
		return "nortevik_name_CH";
	}
	
	// check of clients phone for app with current ID
	public bool IsAppInstalled(string bundleID) 
	{
	    // Asks Android's PackageManager, through the Unity player's current activity, for the
	    // package's launch intent. A null result or an exception both count as not installed.
	    AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
	    AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
	    AndroidJavaObject packageManager = ca.Call<AndroidJavaObject>("getPackageManager");

	    AndroidJavaObject launchIntent = null;
	    try
	    {
	        launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundleID);
	    }
	    catch (Exception ex)
	    {
	        Debug.Log("exception" + ex.Message);
	    }

	    if (launchIntent == null)
	        return false;
	    return true;
	}
  
	// if we click "No" we go to next scene
	public void NoButton()
	{
		NortevikUtils.NortevikDebugOut("TIMETRAP GameButtonsPanel : Next");
    
		
    
		// Advances to the scene after the current one by build index through AppController.
		AppController.Instance.MoveToLevel(SceneManager.GetActiveScene().buildIndex + 1, false);
	}
	
	public void CloseButton()
	{	
		NortevikUtils.NortevikDebugOut("TIMETRAP GameButtonsPanel : Next");
		AppController.IgnoreClicking(false);
		// Closing on the last scene in the build also returns to the main menu.
		if (SceneManager.GetActiveScene().buildIndex == SceneManager.sceneCountInBuildSettings - 1)
		{
			SceneManager.LoadScene("MainMenu");
		}

		Destroy(gameObject);
	}
}

/*
 * Shows and hides a cross-promotion panel over the game and opens store pages for promoted apps.
 * PressOpenButton shows the panel, blocks game clicks, hides the dialog, GUI, back and level
 * canvases, and brings up the promo view. PressCloseButton undoes these steps, but unblocks clicks
 * only when an end-game dialog is found and hidden. PressPromoButton builds a store URL from an
 * app ID and AppController.Instance.subPlatform. Two private tables map the same kind of app IDs
 * to Windows store and macOS store links.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using lannebex.domain;

public class NewCrossPromoManager : MonoBehaviour {
	public GameObject thisPanel;
	/// <summary>
	/// The four canvas fields are optional; any field left unassigned is skipped on both open and
	/// close.
	/// </summary>
	public GameObject dialogCanvas;
	public GameObject guiCanvas;
	public GameObject BackCanvas;
	public GameObject LevelCanvas;

	/// <summary>
	/// When this is unassigned, the main camera's depth is changed instead, and only if
	/// GameLogicDifference.Instance exists.
	/// </summary>
	public GameObject promoCamera;

	private static Dictionary<string, int> promoFlags;

	private static Dictionary<string, int> promoLanguageIndices;

	// Use this for initialization
	void Start () {}
	
	// Update is called once per frame
	void Update () {}


    /// <summary> Метод вызывает демонстрацию кросс-промо версии игр </summary>
    public void PressOpenButton()
    {
    	thisPanel.SetActive(true);
    	// Game clicks stay blocked until PressCloseButton releases them.
    	AppController.IgnoreClicking(true);
		AppController.Instance.AudioManager.PlayMenuButton();
		if (dialogCanvas != null)
			dialogCanvas.SetActive(false);
		if (guiCanvas != null)
        {
			// The mission flag and the scroll menu animator are reset before the GUI is hidden, so
			// the GUI is idle when it returns.
			if (GameButtonsPanel.Instance != null) {
	            GameButtonsPanel.Instance.pressMission = false;
	            GameButtonsPanel.Instance.scrollMenu.GetComponent<Animator>().SetTrigger("idle");
			}
			guiCanvas.SetActive(false);
        }
		if (BackCanvas != null)
			BackCanvas.SetActive(false);
		if (LevelCanvas != null)
			LevelCanvas.SetActive(false);
		if (promoCamera != null)
			promoCamera.SetActive(true);
        else if (GameLogicDifference.Instance != null)
            Camera.main.depth = -1f;

    }
	/// <summary> Возврат к игре (выход из кросс-промо версии игр) </summary>
	public void PressCloseButton()
	{
		AppController.Instance.AudioManager.PlayMenuButton();
		if (dialogCanvas != null)
			dialogCanvas.SetActive(true);
		if (guiCanvas != null)
			guiCanvas.SetActive(true);
		if (BackCanvas != null)
			BackCanvas.SetActive(true);
		if (LevelCanvas != null)
			LevelCanvas.SetActive(true);
		if (promoCamera != null)
			promoCamera.SetActive(false);
        else if (GameLogicDifference.Instance != null)
            Camera.main.depth = -20f;
		// Clicking is re-enabled only when a GameController with an EndGame component is found and
		// its dialog is inactive. Otherwise the block set on open stays in place.
		if ((GameObject.Find("GameController") != null) && (GameObject.Find("GameController").GetComponent<EndGame>() != null) && !GameObject.Find("GameController").GetComponent<EndGame>().dialog.activeSelf)
		{
			AppController.IgnoreClicking(false);
		}
		thisPanel.SetActive(false);
    }
    /// <summary> Переход к странице рекламируемого продукта </summary>
    public void PressPromoButton(string currentPromoID) {
        string urlToOpen = string.Empty;

        if (AppController.Instance.subPlatform.Equals(AndroidSubPlatform.GooglePlay))
        {
            urlToOpen = "market://details?id=" + currentPromoID;
        }
        else if (AppController.Instance.subPlatform.Equals(AndroidSubPlatform.SamsungGalaxyApps))
        {
            urlToOpen = "samsungapps://ProductDetail/" + currentPromoID;
        }
        else if (AppController.Instance.subPlatform.Equals(AndroidSubPlatform.Amazon))
        {
            urlToOpen = "amzn://apps/android?p=" + currentPromoID;
        }
        else if (AppController.Instance.subPlatform.Equals(AndroidSubPlatform.AmazonUnderground))
        {
            urlToOpen = "amzn://apps/android?p=" + currentPromoID;
        }


        // Any other sub-platform leaves the URL empty, so only an error is logged and nothing
        // opens.
        if (!string.IsNullOrEmpty(urlToOpen))
        {
            NortevikUtils.NortevikDebugOut("Open rate url: " + urlToOpen);
            Application.OpenURL(urlToOpen);
        }
        else
        {
            NortevikUtils.NortevikDebugOut("ERROR:: no url to open");
        }
    }


		#region windows kosher links
    /// <summary>
    /// Looks up a Windows store link that uses the ms-windows-store scheme, keyed by app ID. An ID
    /// that is not in the table returns an empty string.
    /// </summary>
    private string GetPromoUrl(string currentPromoID)
        {

        string urlToOpen = string.Empty;

        switch (currentPromoID)
        {
            case "com.zenvozo.timetrap":
                urlToOpen = "ms-windows-store://pdp/?productid=9nblggh5l0nh";
                break;
            case "com.zenvozo.holmes":
                urlToOpen = "ms-windows-store://pdp/?productid=9nn5hk4jp9sv";
                break;
            case "com.zenvozo.zombies":
                urlToOpen = "ms-windows-store://pdp/?productid=9n4740mmr9kq";
                break;
            case "com.zenvozo.hiddenobjectgames.loveromance":
                urlToOpen = "ms-windows-store://pdp/?productid=9ncmwzw7fts1";
                break;
            case "com.zenvozo.hiddenobjectadventure.aroundtheworld":
                urlToOpen = "ms-windows-store://pdp/?productid=9p4rs186113m";
                break;
            case "com.zenvozo.hiddenobjectsfairytale.beauty":
                urlToOpen = "ms-windows-store://pdp/?productid=9nb0lt076vsq";
                break;
            case "com.zenvozo.hiddenitems.alicethroughthelookingglass":
                urlToOpen = "ms-windows-store://pdp/?productid=9N4BB8920QBR";
                break;
            case "com.zenvozo.findthehiddenobjects.captainnemo":
                urlToOpen = "ms-windows-store://pdp/?productid=9P7HNCKZ1VC5";
                break;
            case "com.zenvozo.seekandfind.aliceinwonderland":
                urlToOpen = "ms-windows-store://pdp/?productid=9N1GZ74H6ZVG";
                break;
            case "com.zenvozo.find.objects.photohunt":
                urlToOpen = "ms-windows-store://pdp/?productid=9N22RQTJD0B3";
                break;
            default:
                break;
        }

        return urlToOpen;
    }
		#endregion



		#region macOS kosher links
    /// <summary>
    /// Looks up an https store page for macOS, keyed by app ID. This table lacks the last ID of the
    /// Windows table, so that ID, like any unknown one, returns an empty string.
    /// </summary>
    private string GetPromoUrlForMacOS(string currentPromoID)
        {

        string urlToOpen = string.Empty;

        switch (currentPromoID)
        {
            case "com.zenvozo.timetrap":
                urlToOpen = "https://itunes.apple.com/us/app/time-trap-hidden-objects-game/id1143551615?mt=12";
                break;
            case "com.zenvozo.holmes":
                urlToOpen = "https://itunes.apple.com/us/app/detective-sherlock-holmes-hidden-object-games/id1251328032?mt=12";
                break;
            case "com.zenvozo.zombies":
                urlToOpen = "https://itunes.apple.com/us/app/hidden-objects-zombies-escape/id1289199462?mt=12";
                break;
            case "com.zenvozo.hiddenobjectgames.loveromance":
                urlToOpen = "https://itunes.apple.com/us/app/romance-hidden-object-games/id1276494555?mt=12";
                break;
            case "com.zenvozo.hiddenobjectadventure.aroundtheworld":
                urlToOpen = "https://itunes.apple.com/us/app/around-the-world-in-80-days/id1302124359?mt=12";
                break;
            case "com.zenvozo.hiddenobjectsfairytale.beauty":
                urlToOpen = "https://itunes.apple.com/us/app/beauty-and-the-beast-game/id1321882519?mt=12";
                break;
            case "com.zenvozo.hiddenitems.alicethroughthelookingglass":
                urlToOpen = "https://itunes.apple.com/us/app/through-the-looking-glass-game/id1331858599?mt=12";
                break;
            case "com.zenvozo.findthehiddenobjects.captainnemo":
                urlToOpen = "https://itunes.apple.com/us/app/captain-nemo-hidden-objects/id1343095525?mt=12";
                break;
            case "com.zenvozo.seekandfind.aliceinwonderland":
                urlToOpen = "https://itunes.apple.com/us/app/alice-in-wonderland-games/id1356162026?mt=12";
                break;
            default:
                break;
        }
        
        return urlToOpen;
    }
		#endregion

}

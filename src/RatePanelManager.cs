/*
 * Runs the rate prompt. Opening activates the panel, fills its three texts with localized strings,
 * starts the fade and blocks clicks through AppController. Rate chooses a store URL in the same
 * way as the menu's like button, opens it, and always closes the dialog. Closing starts the hide
 * fade, waits half a second, then re-enables clicks and deactivates the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using System.Collections;
using lannebex.domain;

public class RatePanelManager : MonoBehaviour
{
	public GameObject Panel;	
	public GameObject TextRate;
	public GameObject ButtonRate;	
	public GameObject ButtonRateLater;

	private void SetupDialog()
	{
		// The texts are looked up and localized on every open, so the current language is used
		// each time.
		Text rateText = TextRate.GetComponentInChildren<Text> ();
		rateText.text = LanguageController.Instance.GetString ("RateText");
		
		Text rateButton = ButtonRate.GetComponentInChildren<Text> ();
		rateButton.text = LanguageController.Instance.GetString ("YesRate");
		
		Text rateButtonLater = ButtonRateLater.GetComponentInChildren<Text> ();
		rateButtonLater.text = LanguageController.Instance.GetString ("btnLater");
	}

	public void OpenRateDialog ()
    {
        // The panel must be active before SetupDialog runs. GetComponentInChildren skips inactive
        // objects by default and would otherwise find no Text.
        gameObject.SetActive (true);
        SetupDialog ();
        GetComponent<PanelFadeAnimationScript>().openPanel = true;
        // Clicking stays blocked until CloseDialogCoroutine re-enables it. The panel should
        // therefore always be closed through CloseDialog.
        AppController.IgnoreClicking (true);
    }

	public void Rate () 
	{
        AppController.Instance.AudioManager.PlayMenuButton();
        string url = AppController.Instance.TAGsManager.getTAGsValue (TAGsManager.feature_RateURL);

		if (url == null) 
		{
			if (AppController.Instance.subPlatform.Equals(AndroidSubPlatform.GooglePlay))
			{
				url = "market://details?id=" + Application.identifier; 
			}
			else if (AppController.Instance.subPlatform.Equals(AndroidSubPlatform.SamsungGalaxyApps))
			{
				url = "samsungapps://ProductDetail/" + Application.identifier;			
			}
			else if (AppController.Instance.subPlatform.Equals(AndroidSubPlatform.Amazon))
			{
				url = "amzn://apps/android?p=" + Application.identifier;			
			}
			else if (AppController.Instance.subPlatform.Equals(AndroidSubPlatform.AmazonUnderground))
			{
				url = "amzn://apps/android?p=" + Application.identifier;			
			}
		}
		
		if (url != null) 
		{						
			AppController.Instance.PlayerRatedGame = 1;
			
			NortevikUtils.NortevikDebugOut("Open rate url: " + url);
			Application.OpenURL(url);
		}
		
		// The dialog closes whether or not a URL was found. A missing URL just means nothing
		// opens.
		CloseDialog();
	} 

	public void CloseDialog () 
	{
        AppController.Instance.AudioManager.PlayMenuButton();
		StartCoroutine (CloseDialogCoroutine ());
	}

	private IEnumerator CloseDialogCoroutine ()
	{
		GetComponent<PanelFadeAnimationScript>().hidePanel = true;

		// The 0.5 second wait lets the hide fade play before clicks come back and the panel is
		// deactivated.
		yield return new WaitForSeconds (0.5f);
		AppController.IgnoreClicking(false);
		gameObject.SetActive(false);		

		yield return null;
	}
}

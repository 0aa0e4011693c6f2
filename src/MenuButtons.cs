/*
 * Button handlers for the main menu and map screens. They play the click sound, open the shop or
 * another panel with a fade, and open external social, rating or store pages. The rating and
 * more-games URLs are chosen from the Android sub-platform in AppController. The rating URL can be
 * overridden by a remote TAG value. Closing a dialog starts its fade and deactivates it half a
 * second later in a coroutine. The shop and open-panel buttons share AppController.trickCounter.
 * From the fifth call onward they set OpenAllLevels, which SelectLevel.Update then applies to
 * every locked level button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using Fabric.Answers;
using lannebex.domain;
using SmartLocalization;
using System.Collections;

public class MenuButtons : MonoBehaviour {	

	// Use this for initialization
	void Start () 
    {
	}

    public void PlayClick()
    {
        // Reads the volume again on each click, so a volume change takes effect on the next press.
        GetComponent<AudioSource>().volume = AppController.Instance.SoundVolume;
        GetComponent<AudioSource>().Play();
    }
	
    public void ShopButton(GameObject ShopGO)
    {
        // The Unity Analytics event uses the key "location" and the Answers event uses "Location".
        // The two reports are therefore keyed differently.
        Analytics.CustomEvent("Open shop",
                new Dictionary<string, object>
        {
            { "location", "Map" }
        });
        Answers.LogCustom("Open shop",
                new Dictionary<string, object>
        {
            { "Location", "Map" }
        });

        // This counter is also increased by OpenPanel, so any mix of five shop or panel opens sets
        // OpenAllLevels. Further opens set it again without any other effect.
        AppController.Instance.trickCounter++;
        if (AppController.Instance.trickCounter >= 5)
        {
            NortevikUtils.NortevikDebugWarning("All levels are opened now");
            AppController.Instance.OpenAllLevels = true;
        }

		ShopGO.GetComponent<ShopPanelManager>().OpenShopDialog();
		ShopGO.GetComponent<PanelFadeAnimationScript>().resetPanel = true;
		ShopGO.GetComponent<PanelFadeAnimationScript>().openPanel = true;
    }

    public void OpenPanel(GameObject OpenGO)
    {
        AppController.Instance.trickCounter++;
        if (AppController.Instance.trickCounter >= 5)
        {
            NortevikUtils.NortevikDebugWarning("All levels are opened now");
            AppController.Instance.OpenAllLevels = true;
        }
        // The panel is activated before its fade flags are set, so the fade script runs its open
        // animation on a live object.
        OpenGO.SetActive(true);
        OpenGO.GetComponent<PanelFadeAnimationScript>().resetPanel = true;
        OpenGO.GetComponent<PanelFadeAnimationScript>().openPanel = true;
    }

    public void FacebookButton()
    {
        Application.OpenURL("https://www.facebook.com/ExampleStudioPage");
    }

    public void LikeButton()
    {
        // A non-null TAG value takes priority over the built-in store URLs. The fallback below
        // runs only when this returns null.
        string url = AppController.Instance.TAGsManager.getTAGsValue(TAGsManager.feature_RateURL);

        if (url == null)
        {
            // Both Amazon variants build the same amzn URL. A sub-platform other than these four
            // leaves url null.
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
            // Recorded as soon as the store page is requested, whether or not the player goes on
            // to submit a rating.
            AppController.Instance.PlayerRatedGame = 1;

            NortevikUtils.NortevikDebugOut("Open rate url: " + url);
            Application.OpenURL(url);
        }
        else
        {
            NortevikUtils.NortevikDebugOut("ERROR:: no url to open");
        }
    }

    public void MoreGamesButton()
    {
        // Starts as an empty string rather than null, so the check below uses IsNullOrEmpty
        // instead of a null test.
        string url = string.Empty;

        if (AppController.Instance.subPlatform.Equals(AndroidSubPlatform.GooglePlay))
        {
            url = @"https://play.google.com/store/apps/developer?id=Example+Studio";
        }
        else if (AppController.Instance.subPlatform.Equals(AndroidSubPlatform.SamsungGalaxyApps))
        {
            url = @"http://www.samsungapps.com/appquery/sellerProductList.as?SellerID=SELLER_ID";
        }
        else if (AppController.Instance.subPlatform.Equals(AndroidSubPlatform.Amazon))
        {
            // Both Amazon sub-platforms open the same brand listing page.
            url = @"https://www.amazon.com/s/ref=bl_sr_mobile-apps?_encoding=UTF8&field-brandtextbin=ExampleBrand&node=2350149011";
        }
        else if (AppController.Instance.subPlatform.Equals(AndroidSubPlatform.AmazonUnderground))
        {
            url = @"https://www.amazon.com/s/ref=bl_sr_mobile-apps?_encoding=UTF8&field-brandtextbin=ExampleBrand&node=2350149011";
        }

        if (!string.IsNullOrEmpty(url))
        {
            NortevikUtils.NortevikDebugOut("Open more games url: " + url);
            Application.OpenURL(url);
        }
        else
        {
            NortevikUtils.NortevikDebugOut("ERROR:: no url to open");
        }
    }

    public void BackButton(GameObject dialog)
    {
        dialog.GetComponent<PanelFadeAnimationScript>().hidePanel = true;
        // The dialog stays active while its hide fade plays. CloseDialog deactivates it after 0.5
        // seconds.
        StartCoroutine(CloseDialog(dialog));
    }

    private IEnumerator CloseDialog(GameObject dialog)
    {
        yield return new WaitForSeconds(0.5f);
        dialog.SetActive(false);
        yield return null;
    }

    public void ExitButton()
    {
        // Application.Quit has no effect in the Unity editor. It only closes a built player.
        Application.Quit();
    }
}

/*
 * Runs the in-app purchase shop panel. On the first open it fills one pre-placed shop item for
 * each product configured in AppController's purchasing object. It marks items the player already
 * owns, either through the product or through feature flags, and wires each item's click to a
 * purchase request. Opening blocks other clicks through AppController.IgnoreClicking and closing
 * unblocks them; after a fixed delay, closing may spawn one of two one-time bonus panels before
 * the panel deactivates itself. Static helpers find the live shop through GameButtonsPanel or by
 * the object name "Shop", so code without a reference can update owned state or lock the items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement; 
using UnityEngine.Purchasing;

using UnityEngine.Analytics;
using Fabric.Answers;


using lannebex;
using lannebex.domain;
using UnityEngine.EventSystems;

public class ShopPanelManager : MonoBehaviour
{
	// Button defines
	public GameObject ButtonClose;
	/// <summary>
	/// Kept only on OSX players; SetupShopDialog deactivates it on other platforms, but only when
	/// it has a child Text.
	/// </summary>
	public GameObject ButtonRestore;
	/// <summary>
	/// Busy overlay shown while enableItems(false) has the items locked. On Android
	/// hideActivityIndicator destroys it, and Unity's overloaded == then treats this field as null,
	/// so later show/hide calls take their null branch.
	/// </summary>
	public GameObject ActivityIndicator;

	/// <summary>
	/// Spawned under DialogCanvas by CloseDialogAfterAnimation, each at most once per PlayerPrefs
	/// key.
	/// </summary>
	public GameObject instantHintBonusPanelPrefab;
    public GameObject photoHintBonusPanelPrefab;

    // To control shop items
    public List<GameObject> shopItemsList;

	/// <summary>
	/// Set at the start of the first setup so later opens skip SetupShopDialog; without it every
	/// open would add another onClick listener per item, and one click would call BuyItem several
	/// times.
	/// </summary>
	bool wasOpenedBefore;

  // Use this for initialization
  void Start() {
		// Makes sure the overlay is off when the panel first runs; on Android this already
		// destroys it.
		hideActivityIndicator();       
  }

	/// <summary>
	/// Products are paired with shopItemsList by index (product i goes to shopItemsList[i]), so the
	/// list needs at least as many entries as configuredIaps; entries beyond that are left
	/// untouched.
	/// </summary>
	private void SetupShopDialog() {    
	    wasOpenedBefore = true;

	    // Setup Text objects by translation
	    Text txtButtonRestore = ButtonRestore.GetComponentInChildren<Text>();    

	    // Hide ButtonRestore for non OSX players
	    if (Application.platform != RuntimePlatform.OSXPlayer)
	    {
	      if(txtButtonRestore != null)
	      {
	        // Non-OSX players lose the restore button, and only when it has a Text child to
	        // translate.
	        ButtonRestore.SetActive(false);
	      }        
	    }

	    if(txtButtonRestore != null && txtButtonRestore.enabled)     
	    {
			// Translated label with every "##" marker removed.
			txtButtonRestore.text = LanguageController.Instance.GetString("Restore purchases").Replace("##", string.Empty);
	    } 

	    // setup shopItems
		int itemID = 0;
		NortevikProduct[] Products = AppController.Instance.nortevikPurchasing.configuredIaps;
	    foreach (NortevikProduct product in Products) {
			SetupItem(shopItemsList[itemID++], false, product);
	    }
	}

    /// <summary>
    /// Works out the owned state, hands the display data to ShopItemScript and registers the click
    /// handler. Owned starts from product.Owned and is forced true by the first matching feature
    /// rule below; the chain is else-if, so at most one rule applies to a product.
    /// </summary>
    private void SetupItem(GameObject shopItem, bool isHighlited, NortevikProduct product) {
		Debug.Log("Start setup item " + product.Title);
		
		shopItem.SetActive(true);

		string itemPrice = product.Price;
		string itemTitle = product.Title;
		string itemDescription = product.Description;
		bool isPurchased = product.Owned;

		if(product.ProductId.Equals(NortevikPurchasing.IapId_FastHint) && AppController.Instance.nortevikPlayer.FeatureFastHint)
		{
			Debug.Log ("TIMETRAP : ShopResiser : FastHint is already enabeled");
			isPurchased = true;
		}
		else if(product.ProductId.Equals(NortevikPurchasing.IapId_UnlockNoAds) && AppController.Instance.nortevikPlayer.FeatureUnlockNoAds)
		{
			Debug.Log ("TIMETRAP : ShopResiser : Unlock No Ads is already enabeled");
			isPurchased = true;
		}
		else if(product.ProductId.Equals(NortevikPurchasing.IapId_Skip) && AppController.Instance.nortevikPlayer.FeatureSkip)
		{
			Debug.Log ("TIMETRAP : ShopResiser : Skip is already enabeled");
			isPurchased = true;
		}
		else if(product.ProductId.Equals(NortevikPurchasing.IapId_PreviewHintPack) && AppController.Instance.nortevikPlayer.FeaturePreviewHint > 999)
		{
			Debug.Log ("TIMETRAP : ShopResiser : PreviewHint is already enabeled forever");
			isPurchased = true;
		}
		else if(product.ProductId.Equals(NortevikPurchasing.IapId_GoldMaster)
			&& AppController.Instance.nortevikPlayer.FeatureFastHint
			&& AppController.Instance.nortevikPlayer.FeatureSkip
			&& AppController.Instance.nortevikPlayer.FeaturePreviewHint > 999)
		{
			Debug.Log ("TIMETRAP : ShopResiser : LakeABoss is already enabeled by promo");
			isPurchased = true;
		}
		if (isPurchased)
		{
			Debug.Log ("TIMETRAP : ShopResiser : marked as purchased: " + product.ProductId);
		}

        // trim off IAP_ prefix
        string trimmedID = product.ProductId;
        // Example: "IAP_Foo" becomes "Foo"; IDs without this exact uppercase prefix pass through
        // unchanged. The full ID is still passed as the item's key, and the trimmed one goes as
        // the last argument.
        if (trimmedID.StartsWith("IAP_"))
        {
            trimmedID = trimmedID.Substring(4);
        }

        shopItem.GetComponent<ShopItemScript>().SetupShopItem(isPurchased, product.ProductId, itemTitle,
            itemDescription, itemPrice, trimmedID);

        // The listener reads IsPurchased at click time instead of capturing isPurchased, so later
        // SetItemIsPurchased calls stop re-buying without rebinding. Each closure captures its own
        // shopItem and product.
        shopItem.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
		{
			if (!shopItem.GetComponent<ShopItemScript>().IsPurchased)
			{
				Debug.Log("Add onClick Listener to " + product.Title);
				ShopItemClick (product.ProductId);
			}
			else
			{
				Debug.Log ("TIMETRAP : ShopResiser : onClick - " + product.ProductId + " is already purchased");
			}

		});

		Debug.Log("End setup item " + product.Title);
	}

  /// <summary>
  /// With no network reachability an error dialog is shown and BuyItem is not called.
  /// </summary>
  public void ShopItemClick(string itemID)
  {
    // Play menu button sound
    AppController.Instance.AudioManager.PlayMenuButton();  
    Debug.Log ("TIMETRAP ShopResiser : ShopItemClick - " + itemID);

    if (Application.internetReachability == NetworkReachability.NotReachable) {
      // No internet, show the dialog
      Debug.LogWarning ("TIMETRAP ShopResiser : Network Not Reachable");
      AppController.Instance.DisplayDialog("alert_error", "No internet connection!");
    }
    else {
      // call in-app purchase via platform
      AppController.Instance.nortevikPurchasing.BuyItem(itemID);
    }   
  }

  /// <summary>
  /// The object is activated before setup, setup runs only on the first open, and the
  /// IgnoreClicking(true) here is undone in CloseDialog.
  /// </summary>
  public void OpenShopDialog()
  {   
    gameObject.SetActive(true);
    hideActivityIndicator();

	if(wasOpenedBefore == false)
	{
		SetupShopDialog();
	}

    AppController.IgnoreClicking (true);   
  }
  
  public void CloseDialog()
  {   
    // Only requests the fade-out; the object stays active until the coroutine below deactivates
    // it.
    gameObject.GetComponent<PanelFadeAnimationScript>().hidePanel = true;    
    hideActivityIndicator();
    Debug.Log ("TIMETRAP ShopResiser : CloseDialog");
    AppController.IgnoreClicking (false);    
    StartCoroutine (CloseDialogAfterAnimation());
  }

  /// <summary>
  /// Waits 0.8 s after the fade request, then shows at most one bonus panel per close. Trace: the
  /// first close without FastHint shows the instant-hint panel and stores its key; the next close
  /// falls to the else branch and shows the photo-hint panel once; once both keys exist, closes
  /// show nothing. With FastHint owned, the instant panel is skipped but its key stays unset.
  /// </summary>
  IEnumerator CloseDialogAfterAnimation() {
  	yield return new WaitForSeconds(0.8f);      

    // don't want to show InstantHintBonusPanelPrefab if FastHint is already purchased
    if (!PlayerPrefs.HasKey("isInstantHintBonusShown") && !AppController.Instance.nortevikPlayer.FeatureFastHint)
    {
      // The key is written before spawning; SuggestDialogManager's cancel path checks and sets the
      // same key, so whichever path shows the panel first uses it up.
      PlayerPrefs.SetInt("isInstantHintBonusShown", 1);
      GameObject go = Instantiate(instantHintBonusPanelPrefab);
      go.name = "InstantHintBonusDialog";
      // SetParent keeps the world transform by default, so the offsets and scale are reset
      // afterwards to fit the panel to its anchors at scale one. GameObject.Find only returns an
      // active object named DialogCanvas.
      go.transform.SetParent(GameObject.Find("DialogCanvas").transform);
      go.GetComponent<RectTransform>().offsetMin = Vector2.zero;
      go.GetComponent<RectTransform>().offsetMax = Vector2.zero;
      go.GetComponent<RectTransform>().localScale = Vector3.one;

      // Answers and Analytics logging
      string evName = "Open InstantHintBonus dialog";
      // The same event goes to Unity Analytics, with the build index under "location", and to
      // Answers, with both the scene name and the index.
      Dictionary<string, object> customDataDict = new Dictionary<string, object>();
      customDataDict.Add("location", SceneManager.GetActiveScene().buildIndex);
      Analytics.CustomEvent(evName, customDataDict);
      evName = "Open InstantHintBonus dialog";
      customDataDict = new Dictionary<string, object>();
      customDataDict.Add("LocationName", SceneManager.GetActiveScene().name);
      customDataDict.Add("LocationIndex", SceneManager.GetActiveScene().buildIndex);
      Answers.LogCustom(evName, customDataDict);
    }
    else if (!PlayerPrefs.HasKey("isPhotoHintBonusShown"))
    {
      PlayerPrefs.SetInt("isPhotoHintBonusShown", 1);
      GameObject go = Instantiate(photoHintBonusPanelPrefab);
      go.name = "PhotoHintBonusDialog";
      go.transform.SetParent(GameObject.Find("DialogCanvas").transform);
      go.GetComponent<RectTransform>().offsetMin = Vector2.zero;
      go.GetComponent<RectTransform>().offsetMax = Vector2.zero;
      go.GetComponent<RectTransform>().localScale = Vector3.one;

      // Answers and Analytics logging
      string evName = "Open PhotoHintBonus dialog";
      Dictionary<string, object> customDataDict = new Dictionary<string, object>();
      customDataDict.Add("location", SceneManager.GetActiveScene().buildIndex);
      Analytics.CustomEvent(evName, customDataDict);
      evName = "Open PhotoHintBonus dialog";
      customDataDict = new Dictionary<string, object>();
      customDataDict.Add("LocationName", SceneManager.GetActiveScene().name);
      customDataDict.Add("LocationIndex", SceneManager.GetActiveScene().buildIndex);
      Answers.LogCustom(evName, customDataDict);
    }
    // Deactivation comes last; a later OpenShopDialog reactivates the object.
    this.gameObject.SetActive(false);

    yield return null;
  }
  
  public void ButtonRestorePressed()
  {   
    AppController.Instance.AudioManager.PlayMenuButton();  
    Debug.Log ("TIMETRAP ShopResiser : ButtonRestorePressed");

    if (Application.internetReachability == NetworkReachability.NotReachable) {
      // No internet, show the dialog
      AppController.Instance.DisplayDialog("alert_error", "No internet connection!");
    }
    else {
      AppController.Instance.nortevikPurchasing.RestoreTransactions();
    }
  }
  
  public void ButtonClosePressed()
  {
    AppController.Instance.AudioManager.PlayMenuButton();  
    CloseDialog();
  }

  /// <summary>
  /// Linear search by ItemID; only the first match changes, and an unknown ID changes nothing apart
  /// from the missing log line.
  /// </summary>
  void SetItemIsPurchased(string itemID, bool isPurchased) {
    for (int i = 0; i < shopItemsList.Count; i++) {
      GameObject shopItem = shopItemsList[i];
      ShopItemScript ssItemScript = shopItem.GetComponent<ShopItemScript>();      
      if (ssItemScript.ItemID.Equals(itemID)) {
        ssItemScript.SetIsPurchased(isPurchased);
        Debug.LogWarning ("TIMETRAP : SetItemIsPurchased - " + itemID + ":" + isPurchased.ToString());
        break;
      }        
    }
  }

	/// <summary>
	/// Static entry point for callers without a reference. GameButtonsPanel.Instance takes priority
	/// whenever it exists; only otherwise is an active object named "Shop" looked up. After setting
	/// the requested item, it reapplies owned flags from the player's feature state, so upgrades
	/// unlocked another way also show as owned.
	/// </summary>
	public static void findDialogueAndSetItemIsPurchased(string itemID, bool isPurchased) {
		ShopPanelManager diaInstance = null;

		// always try to get it from inside GameButtonsPanel first
		if (null != GameButtonsPanel.Instance)
		{
			diaInstance = GameButtonsPanel.Instance.ShopGO.GetComponent<ShopPanelManager>();
		}
		else
		{
			// now try to find it outside of GameButtonsPanel object
			GameObject diaObject = GameObject.Find("Shop");
			if (null != diaObject)
			{
				diaInstance = diaObject.GetComponent<ShopPanelManager>();
			}
		}

		if (diaInstance != null) {
			diaInstance.SetItemIsPurchased(itemID, isPurchased);

			// always set the progress indicators (that are upgrades) here in one place
			if (AppController.Instance.nortevikPlayer.FeatureFastHint)
			{
				diaInstance.SetItemIsPurchased(NortevikPurchasing.IapId_FastHint, true);
			}
			if (AppController.Instance.nortevikPlayer.FeatureUnlockNoAds)
			{
				diaInstance.SetItemIsPurchased(NortevikPurchasing.IapId_UnlockNoAds, true);
			}
			if (AppController.Instance.nortevikPlayer.FeatureSkip)
			{
				diaInstance.SetItemIsPurchased(NortevikPurchasing.IapId_Skip, true);
			}
			// Same above-999 rule as in SetupItem.
			if(AppController.Instance.nortevikPlayer.FeaturePreviewHint > 999)
			{
				diaInstance.SetItemIsPurchased(NortevikPurchasing.IapId_PreviewHintPack, true);
			}
		}
		else {
			Debug.LogWarning("TIMETRAP : ShopResiser : findDialogueAndSetItemIsPurchased : Can't find dialogue");
		}               
	}

    public void showActivityIndicator()
    {
        if (ActivityIndicator != null)
        {            
            ActivityIndicator.SetActive(true);
        }
        else
        {
            Debug.LogError("TIMETRAP : ShopResiser : showActivityIndicator: can't find the AI object");           
        }    
    }   

    public void hideActivityIndicator() {
        if (ActivityIndicator != null)
        {            
            ActivityIndicator.SetActive(false);
            // on Android also destroy
            if (Application.platform == RuntimePlatform.Android)
            {
                Destroy(ActivityIndicator);
            }
        }        
    }

    // Enable or disable the shop button 
    public void enableItems(bool value) {
		Debug.LogWarning ("TIMETRAP : ShopResiser : findDialogueAndEnableItems: " + value);

		// Order matters: disabling shows the overlay before the buttons go non-interactive, and
		// enabling restores the buttons before hiding it. Items without a Button are skipped.
		if(value == false)
		{
			showActivityIndicator();
		}

		for (int i = 0; i < shopItemsList.Count; i++) {
	      GameObject shopItem = shopItemsList[i];
	      if(shopItem.GetComponent<Button>() != null)
	      {
	      	shopItem.GetComponent<Button>().interactable = value;
	      }
	    }

		if(value == true)
	    {
	    	hideActivityIndicator();      
	    } 	    
  	} 

  	/// <summary>
  	/// Same lookup as findDialogueAndSetItemIsPurchased; when no shop is found, nothing happens
  	/// beyond the entry warning.
  	/// </summary>
  	public static void findDialogueAndEnableItems(bool value) {
		Debug.LogWarning ("TIMETRAP : ShopResiser(static) : findDialogueAndEnableItems: " + value);
		ShopPanelManager diaInstance = null;

		// always try to get it from inside GameButtonsPanel first
		if (null != GameButtonsPanel.Instance)
		{
			diaInstance = GameButtonsPanel.Instance.ShopGO.GetComponent<ShopPanelManager>();
		}
		else
		{
			// now try to find it outside of GameButtonsPanel object
			GameObject diaObject = GameObject.Find("Shop");
			if (null != diaObject)
			{
				diaInstance = diaObject.GetComponent<ShopPanelManager>();
			}
		}

		if (diaInstance != null) {           
			diaInstance.enableItems(value);		     
		}
  	} 
}

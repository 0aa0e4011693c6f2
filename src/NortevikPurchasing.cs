/*
 * Connects the game's shop to Unity IAP: it keeps a list of product descriptions cached as JSON in
 * PlayerPrefs, registers the configured ones with the store and reacts to store callbacks. Start
 * fills the list from cache or defaults, then starts initialization; OnInitialized copies store
 * titles, prices and ownership into the list and re-grants features for owned items through the
 * player object. BuyItem disables the shop's items and starts a purchase, and ProcessPurchase or
 * OnPurchaseFailed later grants the features or reports the failure and enables the items again.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using lannebex.domain;
using UnityEngine.Analytics;

/// <summary>
/// Serializable with public fields so JsonUtility can write and read it as the PlayerPrefs cache
/// entry for one product.
/// </summary>
[Serializable]
public class NortevikProduct
{
	public string ProductId;
	public string Title;
	public string Description;
	public string Price;
	public bool Owned;
	public bool Avaliable;

	public NortevikProduct (string ProductId, string Title, string Description, string Price, bool Owned, bool Avaliable)
	{
		this.ProductId = ProductId;
		this.Title = Title;
		this.Description = Description;
		this.Price = Price;
		this.Owned = Owned;
		this.Avaliable = Avaliable;
	}

	/// <summary>
	/// Fields missing from the JSON keep their default values; the caller overwrites ProductId with
	/// the key it read from.
	/// </summary>
	public static NortevikProduct NortevikProductFromJSON (string jsonString)
	{
		return JsonUtility.FromJson <NortevikProduct> (jsonString);
	}
}

public class NortevikPurchasing : MonoBehaviour, IStoreListener
{
	/// <summary>
	/// These ids serve three roles: PlayerPrefs keys for the cached product JSON, product ids
	/// registered with the store, and the ids NortevikPlayer maps to feature tags.
	/// </summary>
	public static string IapId_UnlockNoAds = "IAP_UnlockNoAds";
	public static string IapId_FastHint = "IAP_FastHint";
	public static string IapId_Skip = "IAP_Skip";
	public static string IapId_PreviewHint = "IAP_PreviewHint";
	public static string IapId_PreviewHintPack = "IAP_PreviewHintPack";
	public static string IapId_GoldMaster = "IAP_GoldMaster";
	public static string IapId_LikeABoss = "IAP_LikeABoss";

	/// <summary>
	/// Filled in Start, in the order of the configIap calls.
	/// </summary>
	List <NortevikProduct> _configuredIapsList = new List <NortevikProduct> ();

	public NortevikProduct[] configuredIaps {
		get {
			// Returns a new array on each call, though its elements are the same objects held in
			// the list.
			return _configuredIapsList.ToArray ();
		}
	}

	// Search pdocuct by it's ID
	public NortevikProduct productById (string productId)
	{
		// Scans the whole list, so with a duplicated id the last match wins; null means the
		// product was not configured.
		NortevikProduct result = null;
		foreach (NortevikProduct p in _configuredIapsList) {
			if (p.ProductId == productId) {
				result = p;
			}
		}
		return result;
	}

	private IStoreController controller;
	private IExtensionProvider extensions;

	// indicates that startInitialization() has been called
	private bool initInProcess = false;

	// indicates that the last initialization attempt has failed
	private bool InitializationFaild = false;

	private UnityEngine.Purchasing.InitializationFailureReason failureReason;

	void Start ()
	{
		configIap (IapId_GoldMaster, new NortevikProduct (IapId_GoldMaster, "Master Pack: All-included", "Ads Free, Time Machine, Instant Hint and UNLIMITED Preview Hint", "$2.99", false, true));
		configIap (IapId_FastHint, new NortevikProduct (IapId_FastHint, "Instant Hint", "Make hint rechargeable in short seconds", "$0.99", false, true));
		configIap (IapId_Skip, new NortevikProduct (IapId_Skip, "Time Machine", "Go to the next challenge with a single tap", "$0.99", false, true));
		configIap (IapId_PreviewHintPack, new NortevikProduct (IapId_PreviewHintPack, "Preview Hints Pack", "10 x  Preview Hints", "$0.99", false, true));

		// On macOS standalone builds the ad-unlock product is not configured, so productById
		// returns null for it and startInitialization does not register it.
		if (Application.platform != RuntimePlatform.OSXPlayer) {
			configIap (IapId_UnlockNoAds, new NortevikProduct (IapId_UnlockNoAds, "Unlock Full Story", "Every location is opened And no Ads anymore!", "$0.99", false, true));
		}

		PlayerPrefs.Save ();

		startInitialization ();
	}

	/// <summary>
	/// A cached entry wins over the default, so store values saved by an earlier OnInitialized
	/// (localized title, price, ownership) are shown before the store answers; when no entry
	/// exists, the default is cached instead.
	/// </summary>
	void configIap (string productId, NortevikProduct defaultConfig)
	{
		string store_config;
		if (PlayerPrefs.HasKey (productId)) {
			store_config = PlayerPrefs.GetString (productId);
			NortevikProduct p = NortevikProduct.NortevikProductFromJSON (store_config);
			// Forced to the key so a cached JSON with another or empty id still matches later
			// lookups.
			p.ProductId = productId;
			_configuredIapsList.Add (p); 
		} else {
			store_config = JsonUtility.ToJson (defaultConfig);
			PlayerPrefs.SetString (productId, store_config);
			PlayerPrefs.Save ();
			defaultConfig.ProductId = productId;
			_configuredIapsList.Add (defaultConfig);
		}

		NortevikUtils.NortevikDebugWarning ("TIMETRAP : NortevikPurchasing : IAP Config : " + store_config);
	}

	private bool IsInitialized ()
	{
		// Both are set together in OnInitialized; purchases and restores require them.
		return (controller != null && extensions != null);
	}

	private void startInitialization ()
	{
		// Prevents a second Initialize call while one is pending or after success; a failed
		// attempt clears initInProcess, so a later call is not blocked.
		if ((controller != null) || initInProcess) {
			return;
		}
		initInProcess = true;
		NortevikUtils.NortevikDebugOut ("TIMETRAP : NortevikPurchasing : start initialization");

		ConfigurationBuilder builder = ConfigurationBuilder.Instance (StandardPurchasingModule.Instance ());

		// Only products present in the configured list are registered, each with its
		// store-specific identifiers.
		if (productById (IapId_FastHint) != null) {
			IDs ids_FastHint = new IDs { 
				{ "com.zenvozo.sherlockholmes.trapforhunter.fasthint", "WinRT" },
				{ "com.zenvozo.sherlockholmes.trapforhunter.fasthint", "GooglePlay" },
				{ "com.zenvozo.sherlockholmes.trapforhunter.fasthint", "SamsungApps" },
				{ "com.zenvozo.sherlockholmes.trapforhunter.fasthint", "AmazonApps" },
				{ "com.zenvozo.HolmesJuniorX.FastHint", "MacAppStore" }
			};
			builder.AddProduct (IapId_FastHint, UnityEngine.Purchasing.ProductType.NonConsumable, ids_FastHint);
		}

		if (productById (IapId_UnlockNoAds) != null) {
			IDs ids_NoAds = new IDs { 
				{ "com.zenvozo.sherlockholmes.trapforhunter.unlocknoads", "WinRT" },
				{ "com.zenvozo.sherlockholmes.trapforhunter.unlocknoads", "GooglePlay" },
				{ "com.zenvozo.sherlockholmes.trapforhunter.unlocknoads", "SamsungApps" },
				{ "com.zenvozo.sherlockholmes.trapforhunter.unlocknoads", "AmazonApps" }
			};
			builder.AddProduct (IapId_UnlockNoAds, UnityEngine.Purchasing.ProductType.NonConsumable, ids_NoAds);
		}

		if (productById (IapId_Skip) != null) {
			IDs ids_Skip = new IDs { 
				{ "com.zenvozo.sherlockholmes.trapforhunter.skip", "WinRT" },
				{ "com.zenvozo.sherlockholmes.trapforhunter.skip", "GooglePlay" },
				{ "com.zenvozo.sherlockholmes.trapforhunter.skip", "SamsungApps" },
				{ "com.zenvozo.sherlockholmes.trapforhunter.skip", "AmazonApps" },
				{ "com.zenvozo.HolmesJuniorX.Skip", "MacAppStore" }
			};
			builder.AddProduct (IapId_Skip, UnityEngine.Purchasing.ProductType.NonConsumable, ids_Skip);
		}

		if (productById (IapId_GoldMaster) != null) {
			builder.AddProduct (IapId_GoldMaster, UnityEngine.Purchasing.ProductType.NonConsumable, 
				new IDs { { "com.zenvozo.sherlockholmes.trapforhunter.goldmaster", "WinRT" },
					{ "com.zenvozo.sherlockholmes.trapforhunter.goldmaster", "GooglePlay" },
					{ "com.zenvozo.sherlockholmes.trapforhunter.goldmaster", "SamsungApps" },
					{ "com.zenvozo.sherlockholmes.trapforhunter.goldmaster", "AmazonApps" },
					{ "com.zenvozo.HolmesJuniorX.GoldMaster", "MacAppStore" }
				});
		}


		if (productById (IapId_PreviewHintPack) != null) {
			IDs ids_PreviewHintPack = new IDs { 
				{ "com.zenvozo.sherlockholmes.trapforhunter.previewhintpack", "WinRT" },
				{ "com.zenvozo.sherlockholmes.trapforhunter.previewhintpack", "GooglePlay" },
				{ "com.zenvozo.sherlockholmes.trapforhunter.previewhintpack", "SamsungApps" },
				{ "com.zenvozo.sherlockholmes.trapforhunter.previewhintpack", "AmazonApps" },
				{ "com.zenvozo.HolmesJuniorX.PreviewHintPack", "MacAppStore" }
			};
			// The preview hint pack is the only consumable here: it can be bought repeatedly and
			// is never marked owned.
			builder.AddProduct (IapId_PreviewHintPack, UnityEngine.Purchasing.ProductType.Consumable, ids_PreviewHintPack);
		}

		// Asynchronous: the store later calls OnInitialized or OnInitializeFailed on this object.
		UnityPurchasing.Initialize (this, builder);
	}

	public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
	{
		NortevikUtils.NortevikDebugWarning ("TIMETRAP : NortevikPurchasing : initialized Ok");

		// Overall Purchasing system, configured with products for this application.
		this.controller = controller;
		// Store specific subsystem, for accessing device-specific store features.
		this.extensions = extensions;

		// refresh the configured products with the store data, outside the editor
		if (Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor) {
			// A product the store does not know is marked unavailable but is still written back to
			// the cache below.
			foreach (NortevikProduct p in _configuredIapsList) {
				Product storeProduct = controller.products.WithID (p.ProductId);
				if (storeProduct == null) {
					p.Avaliable = false;
				} else {
					// Removes every parenthesized part of the store title, e.g. "Instant Hint
					// (Game)" becomes "Instant Hint".
					p.Title = Regex.Replace (storeProduct.metadata.localizedTitle, "\\((.*?)\\)", string.Empty).Trim ();
					if (storeProduct.metadata.localizedDescription != null) {
						p.Description = storeProduct.metadata.localizedDescription.Replace (Environment.NewLine, string.Empty);
					} else {
						// Without a store description, the cached text is used as a localization
						// key.
						p.Description = LanguageController.Instance.GetString (p.Description);
					}
					p.Price = storeProduct.metadata.localizedPriceString;
					p.Avaliable = storeProduct.availableToPurchase;

					// Ownership comes from the receipt only for non-consumables; consumables are
					// always reset to not owned.
					if (storeProduct.definition.type != UnityEngine.Purchasing.ProductType.Consumable) {
						p.Owned = storeProduct.hasReceipt;
					} else {
						p.Owned = false;
					}

					if (p.Owned) {
						NortevikUtils.NortevikDebugWarning ("TIMETRAP : NortevikPurchasing : Owned " + p.ProductId);
						// Re-grants the features of every owned item on each successful start; for
						// on/off features a repeated grant writes nothing.
						AppController.Instance.nortevikPlayer.EnableFeaturesForIapItem (p.ProductId);
					}
				}

				// Persists the refreshed entry so the next start's configIap shows the store
				// values.
				string store_config = JsonUtility.ToJson (p);
				PlayerPrefs.SetString (p.ProductId, store_config);
				PlayerPrefs.Save ();
			}
			PlayerPrefs.Save ();
		}

		InitializationFaild = false;
		initInProcess = false;
	}

	/// <summary>
	/// Logs the failure, reports the reason to Unity Analytics and clears initInProcess, so a later
	/// startInitialization call is not blocked.
	/// </summary>
	public void OnInitializeFailed (InitializationFailureReason error)
	{
		string reason = "unknown";

		// Purchasing has failed to initialize. Check InitializationFailureReason for more information.
		switch (error) {
            case InitializationFailureReason.PurchasingUnavailable:
		        // IAP are disabled in device settings. "In App Purchases disabled in device settings"; 
		        NortevikUtils.NortevikDebugError ("TIMETRAP : ERROR : NortevikPurchasing : In App Purchases disabled in device settings");
		        reason = "In App Purchases disabled in device settings";
		        break;
            case InitializationFailureReason.AppNotKnown:
		        NortevikUtils.NortevikDebugError ("TIMETRAP : ERROR : NortevikPurchasing : The store reported the app as unknown");
		        reason = "The store reported the app as unknown";
		        break;
		    case InitializationFailureReason.NoProductsAvailable:
		        NortevikUtils.NortevikDebugError ("TIMETRAP : ERROR : NortevikPurchasing : No products available for purchase");
		        reason = "No products available for purchase";
				break;
			default:
				NortevikUtils.NortevikDebugError ("TIMETRAP : ERROR : NortevikPurchasing : unknown error");
				break;
		}

		// event tracking
		string eventName = "Initialize Failed";
		Dictionary<string, object> parameters = new Dictionary<string, object> ();
		parameters.Add ("Reason", reason);
		Analytics.CustomEvent (eventName, parameters);
		failureReason = error;
		InitializationFaild = true;

		initInProcess = false;
	}

	/// <summary>
	/// Marks non-consumables owned, then grants features for every purchase, so each preview hint
	/// pack adds its tags' hints again.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs e)
	{
		// The purchased product
		string pid = e.purchasedProduct.definition.id;
		NortevikUtils.NortevikDebugWarning ("TIMETRAP : NortevikPurchasing : purchased " + pid);

		NortevikProduct product = productById (pid);
		if (product != null && e.purchasedProduct.definition.type != UnityEngine.Purchasing.ProductType.Consumable) {
			product.Owned = true;
		}

		AppController.Instance.nortevikPlayer.EnableFeaturesForIapItem (pid);

		if (product != null && product.Owned) {
			// Only owned items are flagged as purchased in the shop dialog, so consumables stay
			// buyable.
			ShopPanelManager.findDialogueAndSetItemIsPurchased (pid, true);

			// disable Hint block for Hint
			if (product.ProductId == NortevikPurchasing.IapId_FastHint && GameObject.Find ("Hint/timer") != null) {
				//The Hint is no longer blocked. Stop the timer
				GameObject.Find ("Hint/timer").SetActive (false);
				// Buying the instant hint also ends any running hint cooldown: the timer object is
				// hidden, and the panel's timer and coroutines are stopped.
				GameObject.Find ("GuiPanel").GetComponent<GameButtonsPanel> ().StopsHintBlockTimer ();
				GameObject.Find ("GuiPanel").GetComponent<GameButtonsPanel> ().StopAllCoroutines ();
			}
		}

		// Undoes the disabling done in BuyItem.
		ShopPanelManager.findDialogueAndEnableItems (true);

		// Complete tells the store the purchase is finished, so it is not delivered to
		// ProcessPurchase again.
		return PurchaseProcessingResult.Complete;
	}

	/// <summary>
	/// The reason stays "unknown" for failure values not listed below.
	/// </summary>
	public void OnPurchaseFailed (Product i, PurchaseFailureReason p)
	{
		string reason = "unknown";
		switch (p) {
            case PurchaseFailureReason.PurchasingUnavailable:
		        reason = "The system purchasing feature is unavailable.";

                break;
		    case PurchaseFailureReason.ExistingPurchasePending:
		        reason = "A purchase was already in progress when a new purchase was requested.";
				break;
		    case PurchaseFailureReason.ProductUnavailable:
		        reason = "The product is not available to purchase on the store.";
				break;
		    case PurchaseFailureReason.SignatureInvalid:
		        reason = "Signature validation of the purchase's receipt failed.";
				break;
		    case PurchaseFailureReason.UserCancelled:
		        reason = "The user opted to cancel rather than proceed with the purchase.";
				break;
		    case PurchaseFailureReason.PaymentDeclined:
		        reason = "There was a problem with the payment.";
				break;
		    case PurchaseFailureReason.DuplicateTransaction:
		        reason = "A duplicate transaction error when the transaction has already been completed successfully.";
				break;
		}

		// event tracking
		string eventName = "Purchase Failed";
		Dictionary<string, object> parameters = new Dictionary<string, object> ();
		parameters.Add ("Reason", reason);
		Analytics.CustomEvent (eventName, parameters);

		// A cancellation is recorded in analytics but shows no dialog.
		if (p != PurchaseFailureReason.UserCancelled) {
			AppController.Instance.DisplayDialog ("Purchase Failed", reason);
		}
		NortevikUtils.NortevikDebugError ("TIMETRAP : ERROR : NortevikPurchasing : purchase failed " + i.definition.id + " reason: " + reason);
		// Re-enables the shop items disabled by BuyItem.
		ShopPanelManager.findDialogueAndEnableItems (true);
	}

	/// <summary>
	/// Items are disabled only when a purchase really starts; if the store is not ready or the
	/// product is not purchasable, the call only logs and the shop stays usable.
	/// </summary>
	public void BuyItem (string productId)
	{
		if (IsInitialized ()) {
			Product product = controller.products.WithID (productId);
			if (product != null && product.availableToPurchase) {
				NortevikUtils.NortevikDebugWarning (string.Format ("Purchasing product asychronously: '{0}'", product.definition.id));
				ShopPanelManager.findDialogueAndEnableItems (false);
				controller.InitiatePurchase (product);
			} else {
                NortevikUtils.NortevikDebugError (string.Format ("TIMETRAP : ERROR : BuyProductID : Not purchasable product '{0}'", productId));
			}
		} else { 
            NortevikUtils.NortevikDebugError ("TIMETRAP : ERROR : BuyProductID  : Purchase FAIL. Not initialized.");
		}
	}

	// Should display Restore btn for IOS?
	public bool isRestoreAvailable ()
	{
		// Always false, so no restore button is offered.
		return false;
	}

	public void RestoreTransactions ()
	{
		if (!IsInitialized ()) {
			NortevikUtils.NortevikDebugError ("ERROR : BuyProductID  : Restore FAIL. Not initialized.");
		}
	}
}

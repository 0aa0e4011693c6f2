/*
 * Keeps the player's purchased features in PlayerPrefs and turns purchase tags into feature
 * changes. Three on/off features are stored as 0/1 integers and the preview hint count as a
 * clamped integer, each under its FeatureId key, and each setter writes and saves only when the
 * value changes. EnableFeaturesForIapItem turns a product id into a comma-separated tag string and
 * passes each "Id:Value" pair to EnableFeature, which sets the matching property.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using lannebex.domain;
using UnityEngine.SceneManagement;

public class NortevikPlayer
{

	/// <summary>
	/// These strings serve both as PlayerPrefs keys and as the ids matched in EnableFeature tags,
	/// so renaming one orphans saved values and stops matching tags.
	/// </summary>
	public static string FeatureId_UnlockNoAds = "UnlockNoAds";
	public static string FeatureId_FastHint = "FastHint";
	public static string FeatureId_Skip = "Skip";
	public static string FeatureId_PreviewHint = "PreviewHint";

	public NortevikPlayer ()
	{

	}

	public bool FeatureUnlockNoAds {
		get {
			int val = PlayerPrefs.GetInt (FeatureId_UnlockNoAds, 0);
			return (val == 0) ? false : true;
		}

		set {

			// Comparing with the stored value first skips the write and the disk save when nothing
			// changes.
			bool oldVal = FeatureUnlockNoAds;
			if (oldVal != value) {
				NortevikUtils.NortevikDebugOut ("NORTEVIK : PlayerPrefs set NoAds to " + value);
				int val = (value) ? 1 : 0;
				PlayerPrefs.SetInt (FeatureId_UnlockNoAds, val);
				PlayerPrefs.Save ();
			}
		}
	}

	public bool FeatureFastHint {
		get {
			int val = PlayerPrefs.GetInt (FeatureId_FastHint, 0);
			return (val == 0) ? false : true;
		}

		set {
			bool oldVal = FeatureFastHint;
			if (oldVal != value) {
				NortevikUtils.NortevikDebugOut ("NORTEVIK : PlayerPrefs set FastHint to " + value);
				int val = (value) ? 1 : 0;
				PlayerPrefs.SetInt (FeatureId_FastHint, val);
				PlayerPrefs.Save ();
			}
		}
	}

	public bool FeatureSkip {
		get {
			int val = PlayerPrefs.GetInt (FeatureId_Skip, 0);
			return (val == 0) ? false : true;
		}

		set {
			bool oldVal = FeatureSkip;
			if (oldVal != value) {
				NortevikUtils.NortevikDebugOut ("NORTEVIK : PlayerPrefs set Skip to " + value);
				int val = (value) ? 1 : 0;
				PlayerPrefs.SetInt (FeatureId_Skip, val);
				PlayerPrefs.Save ();
			}
		}
	}

	private bool initialPreviewHintsGranted = false;

	public int FeaturePreviewHint {
		get {
			// A missing key gives the player 3 preview hints, which are also persisted so later
			// reads come from storage.
			if (!PlayerPrefs.HasKey (FeatureId_PreviewHint)) {
				NortevikUtils.NortevikDebugOut ("NORTEVIK : PlayerPrefs : PreviewHint set to initial value (3) ");
				if (!initialPreviewHintsGranted) {
					PlayerPrefs.SetInt (FeatureId_PreviewHint, 3);
					PlayerPrefs.Save ();
					initialPreviewHintsGranted = true;
				}
				return 3;
			} 
		
			int count = PlayerPrefs.GetInt (FeatureId_PreviewHint, 0);
			return count;
		}

		set {
			// Reading the getter here may itself create the key with 3; a negative stored value is
			// treated as 0.
			int oldVal = Math.Max (this.FeaturePreviewHint, 0);
			value = Math.Max (0, Math.Min (value, int.MaxValue / 2));

			// Once both counts exceed int.MaxValue/4 (536870911), the count snaps back to the
			// maximum, so the unlimited grant never runs down: with 1073741823 stored,
			// TakePreviewHint(1) gives 1073741822, which is reset to 1073741823, equals the old
			// value and writes nothing.
			if (oldVal > int.MaxValue / 4 && value > int.MaxValue / 4) {
				value = int.MaxValue / 2;
			}

			if (oldVal != value) {
				NortevikUtils.NortevikDebugOut ("NORTEVIK : PlayerPrefs set PreviewHint to " + value);
				PlayerPrefs.SetInt (FeatureId_PreviewHint, value);
				PlayerPrefs.Save ();
			}
		}
	}

	public void TakePreviewHint (int count)
	{
		FeaturePreviewHint -= count;
	}

	public void AddPreviewHint (int count)
	{
		FeaturePreviewHint += count;
	}

	public void EnableFeature (string featureString)
	{
		// Expects exactly one colon, e.g. " Skip:Ever" becomes ["Skip","Ever"]; anything else,
		// including an empty string, is only logged.
		string[] featureArray = featureString.Trim ().Split (':');
		if (featureArray.Length == 2) {

			string featureId = featureArray [0].Trim ();
			string featureValue = featureArray [1].Trim ();
			NortevikUtils.NortevikDebugOut ("NortevikFeatures : EnableFeature " + featureId + " with value " + featureValue);

			// For the three on/off features the value after the colon is ignored: any value turns
			// the feature on, and nothing here turns it off.
			if (featureId.Equals (FeatureId_UnlockNoAds)) {
				NortevikUtils.NortevikDebugOut ("Set UnlockNoAds to true");
				FeatureUnlockNoAds = true;
				// unlock all levels when FeatureUnlockNoAds
                AppController.Instance.MaxPlayedLevel = SceneManager.sceneCountInBuildSettings;

            } else if (featureId.Equals (FeatureId_FastHint)) {
				NortevikUtils.NortevikDebugOut ("Set FastHint to true");
				FeatureFastHint = true;
			} else if (featureId.Equals (FeatureId_Skip)) {
				NortevikUtils.NortevikDebugOut ("Set Skip to true");
				FeatureSkip = true;
			} else if (featureId.Equals (FeatureId_PreviewHint)) {
				// "Ever" sets the count to the unlimited value; a number such as "10" is added to
				// the current count, and other text is logged and leaves the count unchanged.
				if (featureValue.Equals ("Ever")) {
					FeaturePreviewHint = int.MaxValue / 2;
				} else {
					int count = 10;
					if (int.TryParse (featureValue, out count)) {
						AddPreviewHint (count);
					} else {
						NortevikUtils.NortevikDebugError ("ERROR : NortevikFeatures :  unable to parce value \"" + featureValue + "\"");
					}
				}
			} else { 
				NortevikUtils.NortevikDebugError ("Unknown feature id:" + featureId);
			}
		} else { 
			NortevikUtils.NortevikDebugError ("\"ERROR : NortevikFeatures :  featureArray.Length != 2 : " + featureString);
		}
	}

	/// <summary>
	/// Used only when the tag source has nothing for the product; an unknown id returns an empty
	/// string, which becomes a single empty tag that EnableFeature rejects with a logged error.
	/// </summary>
	private string defaultTagsForProductId (string productId)
	{
		if (productId.Equals (NortevikPurchasing.IapId_FastHint)) {
			return "FastHint:Ever";
		} else if (productId.Equals (NortevikPurchasing.IapId_Skip)) {
			return "Skip:Ever";
		} else if (productId.Equals (NortevikPurchasing.IapId_PreviewHint)) {
			return "PreviewHint:Ever";
		} else if (productId.Equals (NortevikPurchasing.IapId_PreviewHintPack)) {
			return "PreviewHint:10";
		} else if (productId.Equals (NortevikPurchasing.IapId_GoldMaster)) {
			return "FastHint:Ever, Skip:Ever, UnlockNoAds:Ever, PreviewHint:Ever";
		} else if (productId.Equals (NortevikPurchasing.IapId_LikeABoss)) {
			return "FastHint:Ever, Skip:Ever, UnlockNoAds:Ever, PreviewHint:50";
		} else if (productId.Equals (NortevikPurchasing.IapId_UnlockNoAds)) {
			return "UnlockNoAds:Ever";
		} else { 
			NortevikUtils.NortevikDebugError ("ERROR: unknown productId: " + productId);
			return string.Empty;
		}
	}

	/// <summary>
	/// Enables the features for iap item.
	/// </summary>
	/// <param name="productId">Product identifier.</param>
	public void EnableFeaturesForIapItem (string productId)
	{
		string tags = AppController.Instance.TAGsManager.getTAGsValue (productId);
		if (tags == null || tags.Length == 0) {
			NortevikUtils.NortevikDebugWarning ("NORTEVIK : NortevikPlayer : no tags for the itemId " + productId);
			tags = defaultTagsForProductId (productId);
		}
		NortevikUtils.NortevikDebugWarning ("NORTEVIK : NortevikPlayer : EnableFeatures : itemId=" + productId + " tags=" + tags);
		// Splits on commas only; the spaces after commas in the default tags are trimmed later
		// inside EnableFeature.
		List <string> list = new List <string> (tags.Trim ().Split (','));
		foreach (string s in list) { 
			EnableFeature (s);
		} 
	}
}

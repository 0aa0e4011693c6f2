/*
 * Shows an upsell dialog for one of three upgrades, filling its texts and matching purchase ID
 * from DialogType, and logs opens and OK presses to both Unity Analytics and Answers. OK closes it
 * and opens the shop through GameButtonsPanel. Cancel closes it and may spawn a one-time bonus
 * panel shared with the shop's close path, while the video button only closes. OpenDialog blocks
 * clicks through AppController.IgnoreClicking and CloseDialog unblocks them, with deactivation
 * delayed 0.8 s.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.Analytics;
using Fabric.Answers;

using UnityEngine.SceneManagement;

using lannebex;
using lannebex.domain;
public class SuggestDialogManager : MonoBehaviour
{
	//Background image 
	public GameObject BackgroundImage;

	//Panel
	public GameObject Panel;
	/// <summary>
	/// The message lines need a Text component directly on them, unlike the buttons, whose labels
	/// are found in their children.
	/// </summary>
	public GameObject Text1;
	public GameObject Text2;

	public GameObject ButtonOk;
	public GameObject ButtonCancel;
    public GameObject ButtonWatchVideo;

	public GameObject instantHintBonusPanelPrefab;
  public GameObject photoHintBonusPanelPrefab;

  /// <summary>
  /// Values count from 0; nothing in this class reads the Description attributes.
  /// </summary>
  public enum DialogType {
    [System.ComponentModel.Description("FastHint")] FastHint = 0,
    [System.ComponentModel.Description("PreviewHint")] PreviewHint,
    [System.ComponentModel.Description("Skip")] Skip};
  /// <summary>
  /// Stored by OpenDialog so ButtonCancelPressed knows which bonus panel applies.
  /// </summary>
  private DialogType currentType;
  /// <summary>
  /// Purchase ID of the current type; here it is only sent as the logged dialogue value.
  /// </summary>
  private string IapItemId;

  void SetupDialog(DialogType type)
  {
      // Setup Text objects by translation
      Text textOk = ButtonOk.GetComponentInChildren<Text>();
      Text textCancel = ButtonCancel.GetComponentInChildren<Text>();

      // Cleared first so a type without a case logs null instead of the previous ID; such a type
      // also leaves the texts as they were.
      IapItemId = null;
      // select message according to type
      switch (type) {
        case DialogType.FastHint:
          //Texts
          Text1.GetComponent<Text>().text = LanguageController.Instance.GetString("The Hint is recharging; it takes some time");
          Text2.GetComponent<Text>().text = LanguageController.Instance.GetString("Get an Instant Hint and always be fully armed!");

          // setup button texts
          textOk.text = LanguageController.Instance.GetString("Get it!");
          textCancel.text = LanguageController.Instance.GetString("btnLater");
          IapItemId = NortevikPurchasing.IapId_FastHint;
          break;
        case DialogType.PreviewHint:
          //Texts
          Text1.GetComponent<Text>().text = LanguageController.Instance.GetString("Preview hints are used up");
          Text2.GetComponent<Text>().text = LanguageController.Instance.GetString("Would you like to refill now?");

          // setup button texts
          textOk.text = LanguageController.Instance.GetString("Get it!");
          textCancel.text = LanguageController.Instance.GetString("btnLater");
          IapItemId = NortevikPurchasing.IapId_PreviewHintPack;
          break;
        case DialogType.Skip:
          //Texts
          Text1.GetComponent<Text>().text = LanguageController.Instance.GetString("Time Machine is not armed");
          Text2.GetComponent<Text>().text = LanguageController.Instance.GetString("Would you like to activate Time Machine now?");

          // setup button texts
          textOk.text = LanguageController.Instance.GetString("Get it!");
          textCancel.text = LanguageController.Instance.GetString("btnLater");
          IapItemId = NortevikPurchasing.IapId_Skip;
          break;
      }
  }

  public void OpenDialog(DialogType type) {
      gameObject.SetActive(true);
      // A close still fading out must not deactivate the dialog opened again.
      StopAllCoroutines();

      // Stored before setup because SetupDialog and the logging below both depend on this open's
      // type.
      currentType = type;
      SetupDialog(currentType);

      // Answers and Analytics logging
      string evName = "Open dialogue";
      Dictionary<string, object> customDataDict = new Dictionary<string, object>();
      customDataDict.Add("location", SceneManager.GetActiveScene().name);
      customDataDict.Add("dialogue", IapItemId);
      Analytics.CustomEvent(evName, customDataDict);
      evName = "Open dialogue";
      customDataDict = new Dictionary<string, object>();
      customDataDict.Add("LocationName", SceneManager.GetActiveScene().name);
      customDataDict.Add("LocationIndex", SceneManager.GetActiveScene().buildIndex);
      customDataDict.Add("Dialogue", IapItemId);
      Answers.LogCustom(evName, customDataDict);

      // Paired with IgnoreClicking(false) in CloseDialog.
      AppController.IgnoreClicking (true);
  }

  public void CloseDialog()
  {
    AppController.Instance.AudioManager.PlayMenuButton();  
		gameObject.GetComponent<PanelFadeAnimationScript>().hidePanel = true;
    // Clicks are unblocked right away, while the object stays active until the coroutine fires 0.8
    // s later.
    StartCoroutine (CloseDialogAfterAnimation());
    AppController.IgnoreClicking (false);
  }

  IEnumerator CloseDialogAfterAnimation() {
    yield return new WaitForSeconds(0.8f);
    this.gameObject.SetActive(false);
    yield return null;
  }
  
  /// <summary>
  /// Logs, closes this dialog and opens the shop on top; it needs GameButtonsPanel.Instance to
  /// exist.
  /// </summary>
  public void ButtonOkPressed()
  {
  	AppController.Instance.AudioManager.PlayMenuButton();  
  	Debug.Log("NORTEVIK DialogResiser : ButtonOkPressed");

    // Answers and Analytics logging
    string evName = "Button Ok pressed";
    Dictionary<string, object> customDataDict = new Dictionary<string, object>();
    customDataDict.Add("location", SceneManager.GetActiveScene().name);
    customDataDict.Add("dialogue", IapItemId);
    Analytics.CustomEvent(evName, customDataDict);
    evName = "Button Ok pressed";
    customDataDict = new Dictionary<string, object>();
    customDataDict.Add("LocationName", SceneManager.GetActiveScene().name);
    customDataDict.Add("LocationIndex", SceneManager.GetActiveScene().buildIndex);
    customDataDict.Add("Dialogue", IapItemId);
    Answers.LogCustom(evName, customDataDict);

  	CloseDialog();
    // now go to the shop
    GameButtonsPanel.Instance.ShopGO.GetComponent<ShopPanelManager>().OpenShopDialog();
    // These fade flags are set after OpenShopDialog has activated the shop object.
    GameButtonsPanel.Instance.ShopGO.GetComponent<PanelFadeAnimationScript>().resetPanel = true;
    GameButtonsPanel.Instance.ShopGO.GetComponent<PanelFadeAnimationScript>().openPanel = true;
  }  
  
  /// <summary>
  /// Only the type just shown decides: FastHint may spawn the instant-hint panel, PreviewHint the
  /// photo-hint panel, and Skip neither. Each appears once per PlayerPrefs key, and
  /// ShopPanelManager's close coroutine checks and sets the same keys.
  /// </summary>
  public void ButtonCancelPressed()
  {   
    CloseDialog();

    // if player doesn't have FastHint, they will see FastHint post-purchase dialog EVEN IF PreviewHints were pressed first
    if (currentType == DialogType.FastHint && !PlayerPrefs.HasKey("isInstantHintBonusShown"))
    {
      PlayerPrefs.SetInt("isInstantHintBonusShown", 1);
      GameObject go = Instantiate(instantHintBonusPanelPrefab);
      go.name = "InstantHintBonusDialog";
      // Same placement as in the shop: reparent, then zero the offsets and reset the scale,
      // because SetParent keeps the world transform.
      go.transform.SetParent(GameObject.Find("DialogCanvas").transform);
      go.GetComponent<RectTransform>().offsetMin = Vector2.zero;
      go.GetComponent<RectTransform>().offsetMax = Vector2.zero;
      go.GetComponent<RectTransform>().localScale = Vector3.one;

      // Answers and Analytics logging
      string evName = "Open InstantHintBonus dialog";
      Dictionary<string, object> customDataDict = new Dictionary<string, object>();
      customDataDict.Add("location", SceneManager.GetActiveScene().buildIndex);
      Analytics.CustomEvent(evName, customDataDict);
      evName = "Open InstantHintBonus dialog";
      customDataDict = new Dictionary<string, object>();
      customDataDict.Add("LocationName", SceneManager.GetActiveScene().name);
      customDataDict.Add("LocationIndex", SceneManager.GetActiveScene().buildIndex);
      Answers.LogCustom(evName, customDataDict);
    }
    else if (currentType == DialogType.PreviewHint && !PlayerPrefs.HasKey("isPhotoHintBonusShown"))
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
  }

  /// <summary>
  /// Only closes; nothing else happens here.
  /// </summary>
  public void ButtonWatchVideoPressed()
  {   
		CloseDialog();
  }
}

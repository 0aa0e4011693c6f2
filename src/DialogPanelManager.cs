/*
 * Shows a one-button alert panel. Awake caches the title, body and button Text components and
 * localizes the OK label. SetDialog fills the title and body from localization keys. OkButton
 * plays a click sound, starts the fade-out and destroys the panel half a second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DialogPanelManager : MonoBehaviour {

    public GameObject titleText, infoText, okButton;

    Text titleTextText, infoTextText, okButtonText;

    // Use this for initialization
    void Awake()
    {
        titleTextText = titleText.GetComponent<Text>();
        infoTextText = infoText.GetComponent<Text>();

        okButtonText = okButton.GetComponentInChildren<Text>();

        // SetDialog writes through the Text references cached here, so it depends on Awake having
        // already run.
        okButtonText.text = LanguageController.Instance.GetString("alert_ok");

        GetComponent<PanelFadeAnimationScript>().openPanel = true;
    }

    public void SetDialog(string title, string info)
    {
        titleTextText.text = LanguageController.Instance.GetString(title);
        infoTextText.text = LanguageController.Instance.GetString(info);
    }

    public void OkButton()
    {
        lannebex.domain.AppController.Instance.AudioManager.PlayMenuButton();

        gameObject.GetComponent<PanelFadeAnimationScript>().hidePanel = true;
        StartCoroutine(CloseDialog());
    }

    IEnumerator CloseDialog()
    {
        // The half-second wait gives the fade started in OkButton time to play before the object
        // is destroyed.
        yield return new WaitForSeconds(0.5f);

        Destroy(gameObject);

        yield return null;
    }
}

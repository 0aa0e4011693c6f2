/*
 * Runs a timed zoom tutorial panel. It opens with a scale animation and shows a wheel or touch
 * image depending on whether a mouse is present. After 2.5 seconds it enables the close button,
 * then closes itself 4 seconds later. NextButton switches to a panorama scroll hint with its own
 * timer. Closing hides the panel with a fade, then re-enables clicks a second later and
 * deactivates it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using lannebex.domain;

public class ZoomInfoManager : MonoBehaviour
{
    public Sprite wheelZoom;
    public Sprite touchZoom;

    public bool waitBeforeSetup = false;
    public bool readyToClose = false;

    public GameObject zoomImage;
    public GameObject zoomText;
    public GameObject scrollImage;
    public GameObject nextButton;
    public GameObject closeButton;

    private void Start()
    {
        SetupInfoPanel();
    }

    private void Update()
    {
        // Setting waitBeforeSetup from outside reopens the panel on the next frame, blocking
        // clicks and re-showing the image and animation before rerunning setup.
        if (waitBeforeSetup)
        {
            AppController.IgnoreClicking(true);
            gameObject.GetComponent<Image>().enabled = true;
            zoomImage.transform.parent.gameObject.SetActive(true);
            gameObject.GetComponent<PanelFadeAnimationScript>().enabled = true;
            gameObject.GetComponent<PanelFadeAnimationScript>().openPanel = true;
            SetupInfoPanel();
            waitBeforeSetup = false;
        }

        // Any wheel movement closes the panel, but only after ReadyToNext sets readyToClose.
        // NextButton clears that flag and nothing sets it again afterwards.
        if (Input.GetAxis("Mouse ScrollWheel") > 0f || Input.GetAxis("Mouse ScrollWheel") < 0f)
        {
            if (readyToClose)
            {
                CloseButton();
            }
        }
    }

    public void SetupInfoPanel()
    {
        waitBeforeSetup = false;
        gameObject.GetComponent<PanelFadeAnimationScript>().enabled = true;
        gameObject.GetComponent<PanelFadeAnimationScript>().openPanel = true;

        zoomText.GetComponent<Text>().text = LanguageController.Instance.GetString("You can zoom in");
        if (Input.mousePresent)
        {
            zoomImage.GetComponent<Image>().sprite = wheelZoom;
        }
        else
        {
            zoomImage.GetComponent<Image>().sprite = touchZoom;
        }
        StartCoroutine(ReadyToNext());
    }

    /// <summary>
    /// Timeline from setup: clicks are blocked at 1 s, close is enabled and next hidden at 2.5 s,
    /// and the panel auto-closes at 6.5 s.
    /// </summary>
    IEnumerator ReadyToNext()
    {
        yield return new WaitForSeconds(1f);
        AppController.IgnoreClicking(true);
        yield return new WaitForSeconds(1.5f);
        readyToClose = true;

        closeButton.SetActive(true);
        nextButton.SetActive(false);
        closeButton.GetComponent<Button>().interactable = true;

        yield return new WaitForSeconds(4f);
        CloseButton();
    }

    public void NextButton()
    {
        // Cancels the first page's pending auto-close before starting the panorama page's own
        // 4.5-second timer.
        StopAllCoroutines();
        readyToClose = false;
        closeButton.SetActive(true);
        scrollImage.SetActive(true);
        nextButton.SetActive(false);

        zoomImage.SetActive(false);
        zoomText.GetComponent<Text>().text = LanguageController.Instance.GetString("This is a 360 panorama, you can scroll it");
        StartCoroutine(ReadyToClose());
    }

    IEnumerator ReadyToClose()
    {
        yield return new WaitForSeconds(0.5f);
        closeButton.GetComponent<Button>().interactable = true;

        yield return new WaitForSeconds(4f);
        CloseButton();
    }

    public void CloseButton()
    {
        // Cancels pending timers, so a manual close is not followed by a second automatic one.
        StopAllCoroutines();
        readyToClose = false;
        gameObject.GetComponent<PanelFadeAnimationScript>().hidePanel = true;
        StartCoroutine(ClosePanelAfterSecond());
        closeButton.GetComponent<Button>().interactable = false;
    }

    IEnumerator ClosePanelAfterSecond()
    {
        yield return new WaitForSeconds(1f);
        AppController.IgnoreClicking(false);
        gameObject.SetActive(false);
    }
}

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using lannebex.domain;

/// <summary>
/// Manager for premenu scene.
/// </summary>
public class PremenuManager : MonoBehaviour
{
    /// <summary>
    /// Activity indicator game object.
    /// </summary>
    public GameObject activityIndicator;

    /// <summary>
    /// Front image.
    /// </summary>
    public GameObject frontImage;

    /// <summary>
    /// Background image.
    /// </summary>
    public GameObject frontBackground;

    /// <summary>
    /// Story text label.
    /// </summary>
    public Text storyText;

    /// <summary>
    /// Cross promo panel
    /// </summary>
    public GameObject crossPromoPanel;

    /// <summary>
    /// alpha is shared by the two fade loops in MoveToCenter and is reset before each one.
    /// </summary>
    private float alpha;
    private float scale;
    /// <summary>
    /// Set when the next scene starts loading, by a skip click or the timer. It ends both fade
    /// loops in MoveToCenter early.
    /// </summary>
    private bool press;

    private bool readyToSkip = false;

    /// <summary>
    /// This function is called when the behaviour becomes enabled.
    /// </summary>
    void Start()
    {
        // When there is a cross-promo panel, the skip and auto-advance timers do not start here,
        // so some other code must call SetReadyToSkip.
        if(crossPromoPanel != null)
        {
            crossPromoPanel.SetActive(true);
            crossPromoPanel.GetComponent<PanelFadeAnimationScript>().openPanel = true;
        }
        else
        {
            StartCoroutine(ReadyToSkip());
            StartCoroutine(WaitTimeBeforeLoadNextScene());
        }
    }

    /// <summary>
    /// This function is called when a key is pressed.
    /// </summary>
    void Update()
    {
        // A click does nothing until readyToSkip is set, nor once the next scene is on its way.
        if (Input.GetButtonDown("Fire1"))
        {
            if(readyToSkip && !press)
            {
                press = true;
                StartCoroutine(LoadNextScene());
            }
        }
    }

    void OnApplicationQuit()
    {
        NortevikUtils.NortevikDebugOut("***** PremenuManager:OnApplicationQuit");
        // Stops the pending timed scene changes from running while the application shuts down.
        StopAllCoroutines();
    }

    public void SetReadyToSkip(bool value)
    {
        readyToSkip = value;
        // Every call starts another 10-second auto-advance timer, in addition to any timer that is
        // already running; only the first load that starts goes ahead.
        StartCoroutine(WaitTimeBeforeLoadNextScene());
    }

    /// <summary>
    /// Move along to LoadingScreen
    /// </summary>
    private IEnumerator LoadNextScene()
    {
        activityIndicator.SetActive(true);
        // The delay keeps the activity indicator visible before the level loads. Both the skip
        // path and the auto-advance path pass through here.
        yield return new WaitForSeconds(1); // if PremenuManager autoplay
        
        // Start Splash Screen
        if (AppController.Instance.LastPlayedLevel < 2)
        {
            AppController.Instance.LastPlayedLevel = 2;
        }
        
        AppController.Instance.MoveToLevel(AppController.Instance.LastPlayedLevel, false);
    }

    /// <summary>
    /// Ready to Skip
    /// </summary>
    /// <returns>The ready to skip.</returns>
    private IEnumerator ReadyToSkip()
    {
        // Clicks made during the first 2 seconds are ignored.
        yield return new WaitForSeconds(2);
        readyToSkip = true;
    }

    /// <summary>
    /// Wait time before moving to LoadingScene or Start Splash Screen
    /// </summary>
    private IEnumerator WaitTimeBeforeLoadNextScene()
    {
        // Moves on automatically after 10 seconds, unless a skip has already started the load.
        yield return new WaitForSeconds(10);
        if (!press)
        {
            press = true;
            StartCoroutine(LoadNextScene());
        }
    }

    /// <summary>
    /// Moves the text to the center.
    /// </summary>
    private IEnumerator MoveToCenter()
    {
        /// textures alpha and color control
        Image backgroundI = frontBackground.GetComponent<Image>();
        /// textures transform
        RectTransform imageRT = frontImage.GetComponent<RectTransform>();
        Image imageI = frontImage.GetComponent<Image>();

        alpha = 1f;
        // Fades the background out at about 1 alpha per second and stops early on a skip.
        while (press == false && backgroundI.color.a > 0f)
        {
            if (alpha > 0f)
                alpha -= Time.deltaTime;
            
            Color lastcolor = backgroundI.color;
            backgroundI.color = new Color (lastcolor.r, lastcolor.g, lastcolor.b, alpha);

            yield return new WaitForSeconds(Time.deltaTime);
        }
        yield return new WaitForSeconds(Time.deltaTime);

        alpha = 0f;
        // Fades the image in over about 2 seconds. Any alpha above 1 is already fully opaque for
        // the Color.
        while (press == false && alpha <2f)
        {
            if (alpha <= 2f)
                alpha += Time.deltaTime;
            
            Color lastcolor = imageI.color;
            imageI.color = new Color (lastcolor.r, lastcolor.g, lastcolor.b, alpha);
            
            yield return new WaitForSeconds(Time.deltaTime);
        }
        yield return new WaitForSeconds(Time.deltaTime);
    }
}

/*
 * Shows a one-time tutorial of two info bubbles, photo hint first and then hint. Start checks a
 * PlayerPrefs flag, and ShowPhotoHintInfo waits until the pre-scene canvas and zoom info panel are
 * gone, then two seconds and any mission press. It then sets the flag and shows the photo hint
 * bubble only when countScope is 0, otherwise it goes straight to the hint attempt. Update starts
 * ShowHintInfo once the photo bubble has become inactive. Each bubble turns skippable two seconds
 * after showing, and skipping runs CloseTab, which hides the blockers, fades the bubble and
 * restores clicking.
 */
using System.Collections;
using System.Collections.Generic;

using lannebex.domain;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HintInfoManager : MonoBehaviour {
    public GameObject PhotoHintInfo;
    public List<GameObject> PhotoHintInfoBlockers;
    public GameObject HintInfo;
    public List<GameObject> HintInfoBlockers;

    public GameObject BlockToRemove;
    /// <summary>
    /// Switched off whenever the photo-hint blockers are toggled, in either direction.
    /// </summary>
    public GameObject BlockToActivate;

    /// <summary>
    /// Set once the photo bubble is shown, so Update knows to chain the hint bubble.
    /// </summary>
    private bool isPhotoHintInfoEnabled;
    /// <summary>
    /// Set at the start of ShowHintInfo so Update starts that coroutine only once.
    /// </summary>
    private bool isHintInfoEnabled;
    private bool readyToStart;

    private bool readyToSkipPhotoHint = false;
    private bool readyToSkipHint = false;

    #region unity_methods

    void Start()
    {
        // The flag is written inside the coroutine, so leaving the scene before that point shows
        // the tutorial again next time.
        if(!PlayerPrefs.HasKey("HintInfoPanelShown"))
            StartCoroutine(ShowPhotoHintInfo());
        else
            gameObject.SetActive(false);
    }

    void Update()
    {
        // Becomes true the first frame both the pre-scene canvas and the zoom info panel are
        // absent, and then stays true.
        if(!readyToStart && GameObject.Find("PresceneScriptCanvas") == null && GameObject.Find("ZoomInfoPanel") == null)
            readyToStart = true;

        if(isPhotoHintInfoEnabled && !isHintInfoEnabled && !PhotoHintInfo.activeInHierarchy)
            StartCoroutine(ShowHintInfo());
    }

    #endregion

    #region logic_methods

    public void CloseTabHelper(string tabName, float time){
        // Cancels any of this component's pending show or skip-preparation waits before the
        // closing sequence starts.
        StopAllCoroutines();
        if(tabName == "PhotoHint")
            StartCoroutine(CloseTab(PhotoHintInfoBlockers, PhotoHintInfo, time));
        if(tabName == "Hint")
            StartCoroutine(CloseTab(HintInfoBlockers, HintInfo, time));
    }

    public void SkipPhotoHintButton(){
        if(readyToSkipPhotoHint)
            CloseTabHelper("PhotoHint", 0f);
    }

    public void SkipHintButton(){
        if(readyToSkipHint)
            CloseTabHelper("Hint", 0f);
    }

    #endregion

    #region IEnumerators

    private IEnumerator ShowPhotoHintInfo()
    {
        while(!readyToStart)
            yield return null;

        yield return new WaitForSeconds(2f);
        // Waits out any active mission press so the bubble does not appear over it.
        while(GameButtonsPanel.Instance.pressMission == true)
            yield return null;
        PlayerPrefs.SetInt("HintInfoPanelShown", 1);

        // When countScope is not 0 the photo bubble is skipped. isPhotoHintInfoEnabled stays
        // false, so Update never starts ShowHintInfo and only this direct attempt is made.
        if(GameButtonsPanel.Instance.countScope == 0){
            AppController.IgnoreClicking(true);
            SetPanelActive(PhotoHintInfoBlockers, true);
            PhotoHintInfo.SetActive(true);
            PhotoHintInfo.GetComponent<PanelFadeAnimationScript>().openPanel = true;
            isPhotoHintInfoEnabled = true;

            yield return new WaitForSeconds(2f);
            readyToSkipPhotoHint = true;
        }else{
            TryToShowHintInfo();
        }
    }

    private IEnumerator ShowHintInfo()
    {
        isHintInfoEnabled = true;

        yield return new WaitForSeconds(5f);
        while(GameButtonsPanel.Instance.pressMission == true)
            yield return null;

        TryToShowHintInfo();
    }

    private void TryToShowHintInfo()
    {
        // The hint bubble appears only when countHint is 0; otherwise nothing is shown and
        // clicking is not blocked.
        if(GameButtonsPanel.Instance.countHint == 0){
            AppController.IgnoreClicking(true);
            SetPanelActive(HintInfoBlockers, true);
            HintInfo.SetActive(true);
            HintInfo.GetComponent<PanelFadeAnimationScript>().openPanel = true;
            // Stops the hint cooldown timer while the bubble is shown.
            if(GameObject.Find("timer") != null){
                GameButtonsPanel.Instance.StopsHintBlockTimer();
                GameButtonsPanel.Instance.StopAllCoroutines();
            }

            StartCoroutine(PrepareToSkipHint());
        }
    }

    private IEnumerator PrepareToSkipHint()
    {
        yield return new WaitForSeconds(2f);
        readyToSkipHint = true;
    }

    /// <summary>
    /// Blockers go off first, then after waitTime the bubble fades. One second is allowed for the
    /// fade before clicks return and the bubble is deactivated, which is the change Update watches
    /// for.
    /// </summary>
    private IEnumerator CloseTab(List<GameObject> tab, GameObject bubble, float waitTime){
        SetPanelActive(tab, false);
        yield return new WaitForSeconds(waitTime);

        bubble.GetComponent<PanelFadeAnimationScript>().hidePanel = true;
        yield return new WaitForSeconds(1f);
        AppController.IgnoreClicking(false);
        bubble.SetActive(false);
    }

    #endregion

    #region other_methods

    public void SetPanelActive(List<GameObject> panel, bool value){
        foreach (var item in panel)
            item.SetActive(value);
        if (panel == PhotoHintInfoBlockers)
            BlockToActivate.SetActive(false);
    }

    #endregion
}

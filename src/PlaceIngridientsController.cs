/*
 * Counts ingredients dropped onto this target, runs an on-screen minutes:seconds timer, and plays
 * the ending once the last one arrives. Each AddItemAndCheckEndGame call increments itemsAtPlace:
 * a placement short of the goal flashes two small flames for two seconds, and the final one stops
 * the timer, shows the big flames for three seconds, hides the timer, opens the end screen and
 * passes the elapsed seconds to the score calculation. Mouse enter and exit mark this object as
 * the drop target in TransformKeys.Instance.mouseOverPosition, and the static Instance points to
 * the last target hovered.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class PlaceIngridientsController : MonoBehaviour
{
    /// <summary>
    /// Assigned on hover, not at startup, so it refers to the last-hovered controller and stays
    /// null until the pointer has entered one.
    /// </summary>
    public static PlaceIngridientsController Instance;
    /// <summary>
    /// Number of placements needed; the ending starts only when itemsAtPlace equals it exactly, so
    /// calls beyond it go down the flame branch again.
    /// </summary>
    public int itemsCount;

    internal int itemsAtPlace;

    public GameObject keyAtThePlace;
    public GameObject endScreen;

    public GameObject textPanel;
    public Text time;
    public List<GameObject> smallFire;
    public List<GameObject> bigFire;
    public List<GameObject> activeItems;

    /// <summary>
    /// Set by EndGameCoroutine to freeze the timer in Update; nothing here clears it again.
    /// </summary>
    private bool endGame;
    private float sec;
    private int min;
    
    void Start()
    {
        // Shows the first hint through the TextPanelWorker on textPanel, so
        // LanguageController.Instance must already exist when Start runs.
        textPanel.GetComponent<TextPanelWorker>().DisplayText(true, LanguageController.Instance.GetString("chocolate_hint_1"));
    }

    public void OnMouseUp()
    {

    }
    public void OnMouseEnter()
    {
        Instance = this;
        if(null != TransformKeys.Instance)
        {
            TransformKeys.Instance.mouseOverPosition = gameObject;
        }
    }
    public void OnMouseExit()
    {
        // Deferred to the end of the frame so that an OnMouseEnter on a neighbouring target in the
        // same frame can claim mouseOverPosition before this one clears it.
        StartCoroutine(OnMouseExitCoroutine());
    }
    /// <summary>
    /// Example with itemsCount 3: the first call lights small flames 0 and 1, the second lights 2
    /// and 3, and the third starts the ending instead.
    /// </summary>
    public void AddItemAndCheckEndGame()
    {
        itemsAtPlace++;
        if (itemsAtPlace == itemsCount)
        {
            //	Sound effect play.....
            if (lannebex.domain.AppController.Instance.SoundVolume > 0f)
            {
                // The volume is read from the current setting on each ending, and the sound is
                // skipped entirely when that setting is zero.
                GetComponent<AudioSource>().volume = lannebex.domain.AppController.Instance.SoundVolume;
                GetComponent<AudioSource>().Play();
            }
            StartCoroutine(EndGameCoroutine());
        }
        else
        {
            if (lannebex.domain.AppController.Instance.AudioManager.FoundSource != null)
            {
                lannebex.domain.AppController.Instance.AudioManager.PlayFound();
            }
            StartCoroutine(FireCoroutine(2));
        }
    }

    void Update()
    {
        if (endGame == false)
        {
            sec += Time.deltaTime;
            // Minutes roll over by taking 60 from sec, so the fraction of a second past 60 is kept.
            if (sec >= 60)
            {
                sec -= 60;
                min++;
            }
            // Example: min = 2, sec = 7.6 shows "02:07": whole seconds only.
            time.text = min.ToString("00") + ":" + Mathf.FloorToInt(sec).ToString("00");
        }
    }

    IEnumerator EndGameCoroutine()
    {
        endGame = true;
        // Writes through a Text component on textPanel itself, with "Well done!" used as the
        // lookup key.
        textPanel.GetComponent<Text>().text = LanguageController.Instance.GetString("Well done!");
        foreach (GameObject obj in bigFire)
        {
            obj.SetActive(true);
        }

        yield return new WaitForSeconds(3f);
        foreach (GameObject obj in bigFire)
        {
            obj.SetActive(false);
        }

        //	Hide timer
        GameObject GuiPanel = GameObject.Find("GuiPanel");
        if (null != GuiPanel)
        {
            // The timer is found by child name under the hint button; the step is skipped when no
            // GuiPanel object exists.
            GuiPanel.GetComponent<GUIPanelResizer>().HintButton.transform.Find("timer").gameObject.SetActive(false);
        }
        endScreen.SetActive(true);
        // The played-levels counter is raised before CheckRateDialog runs, so the check already
        // sees this level.
        lannebex.domain.AppController.Instance.PlayedLevelsRateCount++;
        lannebex.domain.AppController.Instance.CheckRateDialog();

        if (null != GameButtonsPanel.Instance)
        {
            // Counts towards the no-hint tally only when a GameButtonsPanel exists and no hint was
            // used.
            if (GameButtonsPanel.Instance.countHint == 0)
            {
                lannebex.domain.AppController.Instance.AchivLevelsWithoutHint++;
            }
        }
        if(null != EndScreenController.Instance)
        {
            // Passes total seconds as a float, so min 1 and sec 12.5 give 72.5.
            EndScreenController.Instance.ScoreAndStarsCalculation(min * 60 + sec);
        }
    }

    /// <summary>
    /// The parameter sec is the wait in seconds and hides the timer field of the same name inside
    /// this method.
    /// </summary>
    IEnumerator FireCoroutine(float sec)
    {
        // Indices 2 * (itemsAtPlace - 1) and the next one, i.e. two flames per placed item; the
        // same two are switched off, even if another item is placed during the wait.
        int firstFire = (itemsAtPlace - 1) * 2;
        for (int i = firstFire; i < firstFire + 2; i++)
        {
            smallFire[i].SetActive(true);
        }
        yield return new WaitForSeconds(sec);
        for (int i = firstFire; i < firstFire + 2; i++)
        {
            smallFire[i].SetActive(false);
        }
    }

    IEnumerator OnMouseExitCoroutine()
    {
        yield return new WaitForEndOfFrame();
        // Only when no other slot was entered meanwhile.
        if (TransformKeys.Instance && TransformKeys.Instance.mouseOverPosition == gameObject)
        {
            Instance = this;
            TransformKeys.Instance.mouseOverPosition = null;
        }
    }

}

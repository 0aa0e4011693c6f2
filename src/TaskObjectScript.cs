/*
 * Drives one entry of the task list: it caches the UI components of its assigned objects, shows
 * the item label with a count or pair wording, and toggles the highlight. Awake fills the cached
 * references and starts unhighlighted, with the button enabled but not clickable. SetHighlighted
 * later switches the highlight images, the small image in image-finding mode, and clickability
 * together. Pressing the text passes ItemName to GameButtonsPanel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TaskObjectScript : MonoBehaviour
{
    public string ItemName;
    public GameObject TextObject;
    public GameObject ButtonObject;
    public List<GameObject> HighlightObject;
    public GameObject ImageObject;
    public GameObject SmallImageObject;

    /// <summary>
    /// Stays at 1 unless set elsewhere; the plain label shows " x Count" only when it is above 1.
    /// </summary>
    [HideInInspector] public int Count = 1;
    [HideInInspector] public Text TextScript;
    [HideInInspector] public Button ButtonScript;
    [HideInInspector] public List<Image> HighlightImageScript;
    [HideInInspector] public Image ImageScript;
    [HideInInspector] public Image SmallImageScript;
    [HideInInspector] public bool IsPicked;
    [HideInInspector] public string BaseText;

    private bool _isHighlighted;
    
	void Awake ()
    {
        TextScript = TextObject.GetComponent<Text>();
        ButtonScript = ButtonObject.GetComponent<Button>();
        foreach (var T in HighlightObject)
        {
            HighlightImageScript.Add(T.GetComponent<Image>());
        }
        foreach (var T in HighlightImageScript)
            T.enabled = _isHighlighted;
        ButtonScript.enabled = true;
        ButtonScript.interactable = false;
        // The image references are fetched only in image-finding mode, and SetHighlighted checks
        // the same condition before touching SmallImageScript.
        if (GameLogicFind.Instance != null && GameLogicFind.Instance.isFindImage)
        {
            ImageScript = ImageObject.GetComponent<Image>();
            SmallImageScript = SmallImageObject.GetComponent<Image>();
            SmallImageScript.enabled = _isHighlighted;
        }
	}

    public void UpdateText()
    {
        if (TextScript != null)
        {
            if (GameLogicFindPair.Instance == null)
            {
                if (Count > 1)
                {
                    // For example, BaseText "Key" with Count 3 shows "Key x 3".
                    TextScript.text = BaseText + " x " + Count;
                }
                else
                {
                    TextScript.text = BaseText;
                }
            }
            else
            {
                //	Support of (["DYNAMIC_TEXT", "FIND_ONE_PAIR_TEXT", "FIND_TWO_PAIRS_TEXT"]) #75152
                int num = Count / 2;
                string text = "%d pairs of %@";
                if (num < 5)
                {
                    // Below 5 pairs, the lookup key carries the number itself, e.g. "2 pairs of
                    // %@", so the translated text may have no %d.
                    text = LanguageController.Instance.GetString(string.Format("{0} pairs of %@", num));
                }
                else
                {
                    text = LanguageController.Instance.GetString("%d pairs of %@");
                }
                int dPos = text.IndexOf("%d");
                int atPos = text.IndexOf("%@");
                // Falls back to the default pattern when the item placeholder is missing, or the
                // number placeholder is missing for 5 pairs or more.
                if ((dPos == -1 && num >= 5) || atPos == -1)
                {
                    text = "%d pairs of %@";
                    dPos = 0;
                    // After this point only the relative order of the two positions matters, and
                    // in the default pattern the number comes first.
                    atPos = 13;
                }
                if (dPos == -1)
                {
                    // A missing %d is treated as lying after %@, so the item name becomes {0} and
                    // the unused number argument is ignored by string.Format: "Two pairs of %@"
                    // gives "Two pairs of Socks".
                    dPos = int.MaxValue;
                }
                // Whichever placeholder appears first becomes {0}, so "%@: %d" with BaseText
                // "Socks" and num 3 gives "Socks: 3".
                if (dPos > atPos)
                { 
                    text = string.Format(text.Replace("%@", "{0}").Replace("%d", "{1}"), BaseText, num);
                }
                else
                {
                    text = string.Format(text.Replace("%d", "{0}").Replace("%@", "{1}"), num, BaseText);
                }
                TextScript.text = text;
            }
        }
    }

    public void SetHighlighted(bool isHighlighted)
    {
        _isHighlighted = isHighlighted;
        foreach (var T in HighlightImageScript)
            T.enabled = _isHighlighted;
        // Clickability follows the highlight, so only highlighted entries respond to presses.
        ButtonScript.interactable = isHighlighted;
        if (GameLogicFind.Instance != null && GameLogicFind.Instance.isFindImage)
        {
            SmallImageScript.enabled = _isHighlighted;
        }
    }
    public void TaskTextPressed()
    {
        Debug.Log("TIMETRAP TaskObjectScript : TaskTextPressed - " + ItemName);
        GameButtonsPanel.Instance.textItemClick(ItemName);
    }
}

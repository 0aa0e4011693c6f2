/*
 * Keeps a text field showing the localized game name for the button index that CoverFlowScroll
 * reports in minDistanceButtonIndex. Start finds "SelectLevelScrollView" and sets the first name.
 * Update polls the index each frame and looks the name up again only when the index changes.
 */
using UnityEngine;
using UnityEngine.UI;
using lannebex.domain;

public class NewCrossPromoTopTextChanger : MonoBehaviour {
    private CoverFlowScroll currentScrollScript;
    private Text textField;
    private int currentGameIndex;

    // Use this for initialization
    void Start ()
    {
        currentScrollScript = GameObject.Find("SelectLevelScrollView").GetComponent<CoverFlowScroll>();
        textField = this.gameObject.GetComponent<Text>();
        currentGameIndex = currentScrollScript.minDistanceButtonIndex;
        textField.text = LanguageController.Instance.GetString(GetCurrentGameName());
    }
	
	// Update is called once per frame
	void Update ()
    {
		if(currentGameIndex != currentScrollScript.minDistanceButtonIndex) {            
            // GetCurrentGameName reads the scroll index directly, so the text can be set before
            // the stored index is updated.
            textField.text = LanguageController.Instance.GetString(GetCurrentGameName());
            currentGameIndex = currentScrollScript.minDistanceButtonIndex;
            
        }

    }
    #region get the name
    private string GetCurrentGameName()
    {
        switch (currentScrollScript.minDistanceButtonIndex)
        {
            case 0:
                return "nortevik_name_TT";
            case 1:
                return "nortevik_name_HL";
            case 2:
                return "nortevik_name_CH";
            case 3:
                return "nortevik_name_HZ";
            case 4:
                return "nortevik_name_AW";
            case 5:
                return "nortevik_name_BB";
            case 6:
                return "nortevik_name_AG";
            case 7:
                return "nortevik_name_AA";
            case 8:
                return "nortevik_name_NM";
            case 9:
                return "nortevik_name_PH";
            // Any index outside 0 to 9 falls back to the index-0 name.
            default:
                return "nortevik_name_TT";
        }
    }
    #endregion
}

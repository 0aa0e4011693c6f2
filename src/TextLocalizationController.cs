/*
 * Replaces its Text with the localized string for key, once, in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextLocalizationController : MonoBehaviour {

    public string key;

    void Start()
    {
        GetComponent<Text>().text = LanguageController.Instance.GetString(key);
    }
}

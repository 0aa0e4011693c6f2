/*
 * Maps the device's system language to a short code, applies it to SmartLocalization's
 * LanguageManager, and serves localized strings and textures. Awake publishes the static Instance
 * and sets the language. GetString and GetImage set it again lazily if lang is still null, so they
 * can run before or without Awake's setup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using lannebex.domain;
using SmartLocalization;

public class LanguageController : MonoBehaviour {
    public static LanguageController Instance;
    private string lang = null;

    private void Awake()
    {
        Instance = this;

        CheckLanguage();

        if(lang != null)
            LanguageManager.Instance.ChangeLanguage(lang);
    }

    private void Start()
    {
    }

    public string GetLanguage()
    {
        return lang;
    }

    private void CheckLanguage()
    {
        // The enum name is lowercased before matching. Any unlisted language falls to "en", so
        // lang is never null after this method.
        lang = UnityEngine.Application.systemLanguage.ToString().ToLower();
        switch (lang)
        {
            case "russian": lang = "ru"; break;
            case "english": lang = "en"; break;
            case "french": lang = "fr"; break;
            case "german": lang = "de"; break;
            case "italian": lang = "it"; break;
            case "japanese": lang = "ja"; break;
            // Several names share one code: both Korean spellings give "ko", and every Chinese
            // variant gives "zh-CHS".
            case "korean":
            case "koreana": lang = "ko"; break;
            case "portuguese": lang = "pt"; break;
            case "spanish": lang = "es"; break;
            case "ukrainian": lang = "uk"; break;
            case "dutch": lang = "nl"; break;
            case "chinese":
            case "schinese":
            case "tchinese":
            case "chinesetraditional":
            case "chinesesimplified":
                lang = "zh-CHS"; break;
            case "arabic": lang = "ar"; break;
            case "czech": lang = "cs"; break;
            case "polish": lang = "pl"; break;
            case "turkish": lang = "tr"; break;
            case "vietnamese": lang = "vi"; break;

            default: lang = "en"; break;
        }
    NortevikUtils.NortevikDebugOut("TIMETRAP LanguageController : systemLanguage - " + UnityEngine.Application.systemLanguage.ToString() + " | lang - " + lang);
    }

    public string GetString(string key)
    {
        if(lang == null)
        {
            CheckLanguage();

            if(lang != null)
                LanguageManager.Instance.ChangeLanguage(lang);
        }

        // In debug builds a missing key returns the "wrong key" placeholder; in other builds it
        // falls through to GetTextValue.
        if (!LanguageManager.Instance.HasKey(key) && Debug.isDebugBuild)
        {
            UnityEngine.Debug.LogWarning("Exeption: key " + key + " doesn't exists");
            return "wrong key";
        }

        var result = LanguageManager.Instance.GetTextValue(key);

        // A null or empty translation returns the key itself; for example, an untranslated "Next"
        // comes back as "Next".
        if (result == null || result.Equals(string.Empty))
        {
            return key;
        }

        // For these languages the full-width comma becomes ", ", and a space is added after the
        // ideographic full stop and comma.
        if (lang.Equals("ja") || lang.Equals("zh-CHT") || lang.Equals("zh-CHS"))
        {
            result = result.Replace("，", ", ");
            result = result.Replace("。", "。 ");
            result = result.Replace("、", "、 ");
        }

        return result;
    }

    public Texture GetImage(string key)
    {
        if (lang == null)
        {
            CheckLanguage();

            if (lang != null)
                LanguageManager.Instance.ChangeLanguage(lang);
        }
        
        return LanguageManager.Instance.GetTexture(key);
    }

}

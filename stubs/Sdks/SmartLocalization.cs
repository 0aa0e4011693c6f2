// A small working replacement for the SmartLocalization library (not served by any registry):
// LanguageManager reads one plain language file per language code,
// Resources/Localization/Language.<code>.txt, lines of "key=value" ("\n" in a value is a line
// break); a language's textures are Resources/Localization/<code>/Textures/<key>.
using System.Collections.Generic;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager : MonoBehaviour
    {
        static LanguageManager instance;
        readonly Dictionary<string, string> texts = new Dictionary<string, string>();
        public string CurrentLanguage { get; private set; }

        public static LanguageManager Instance
        {
            get
            {
                if (!instance)
                {
                    var go = new GameObject("LanguageManager");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<LanguageManager>();
                    instance.ChangeLanguage("en");
                }
                return instance;
            }
        }

        public bool ChangeLanguage(string languageCode)
        {
            var file = Resources.Load<TextAsset>("Localization/Language." + languageCode);
            if (file == null) { Debug.LogError("LanguageManager: no language file for " + languageCode); return false; }
            texts.Clear();
            foreach (var raw in file.text.Split('\n'))
            {
                string line = raw.TrimEnd('\r');
                int eq = line.IndexOf('=');
                if (eq <= 0 || line.StartsWith("#")) continue;
                texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\n");
            }
            CurrentLanguage = languageCode;
            return true;
        }

        public bool HasKey(string key) => key != null && texts.ContainsKey(key);
        public string GetTextValue(string key) => key != null && texts.TryGetValue(key, out var v) ? v : null;
        public Texture GetTexture(string key) => Resources.Load<Texture2D>("Localization/" + CurrentLanguage + "/Textures/" + key);
    }
}

// Stand-in for the SmartLocalization engine asset: LanguageManager loads the language file Resources
// "Localization/<code>" (a flat JSON object, key -> text), English first; LocalizedText shows its key's text on its
// Text and follows language changes.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;

namespace SmartLocalization
{
    public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

    public class LanguageManager : MonoBehaviour
    {
        private static LanguageManager _instance;

        private Dictionary<string, string> _texts = new Dictionary<string, string>();

        public event ChangeLanguageEventHandler OnChangeLanguage;

        /// <summary>The kept-across-scenes manager, made with English loaded on first use.</summary>
        public static LanguageManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("LanguageManager");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<LanguageManager>();
                    _instance.ChangeLanguage("en");
                }
                return _instance;
            }
        }

        public static bool HasInstance
        {
            get { return _instance != null; }
        }

        /// <summary>Loads the language file of the code and tells the listeners; a code without a file keeps the current texts.</summary>
        public void ChangeLanguage(string languageCode)
        {
            var asset = Resources.Load<TextAsset>("Localization/" + languageCode);
            if (asset == null)
            {
                Engine.Log("SmartLocalization: no language file for '" + languageCode + "'");
                return;
            }
            _texts = JsonSerializer.Deserialize<Dictionary<string, string>>(asset.text);
            if (OnChangeLanguage != null)
            {
                OnChangeLanguage(this);
            }
        }

        /// <summary>The text of the key in the loaded language, else the key itself.</summary>
        public string GetTextValue(string key)
        {
            string text;
            return key != null && _texts.TryGetValue(key, out text) ? text : key;
        }
    }
}

namespace SmartLocalization.Editor
{
    public class LocalizedText : MonoBehaviour
    {
        private Text _textObject;

        public string localizedKey = "INSERT_KEY_HERE";

        private void Start()
        {
            _textObject = GetComponent<Text>();
            var languageManager = LanguageManager.Instance;
            languageManager.OnChangeLanguage += OnChangeLanguage;
            OnChangeLanguage(languageManager);
        }

        private void OnDestroy()
        {
            if (LanguageManager.HasInstance)
            {
                LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
            }
        }

        private void OnChangeLanguage(LanguageManager languageManager)
        {
            _textObject.text = languageManager.GetTextValue(localizedKey);
        }
    }
}

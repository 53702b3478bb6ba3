// Stand-in for SmartLocalization's LanguageManager: one language, read from the game's language
// file (a flat JSON object of key -> text), by default Resources/Language.json beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace SmartLocalization
{
    public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

    public class LanguageManager
    {
        /// <summary>Read when Instance is first made.</summary>
        public static string LanguageFilePath = Path.Combine(AppContext.BaseDirectory, "Resources", "Language.json");

        private static LanguageManager instance;
        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        public event ChangeLanguageEventHandler OnChangeLanguage;

        public static LanguageManager Instance { get { return instance ?? (instance = new LanguageManager()); } }

        public static bool HasInstance { get { return instance != null; } }

        private LanguageManager()
        {
            if (!File.Exists(LanguageFilePath))
            {
                Debug.LogError("LanguageManager: no language file " + LanguageFilePath);
                return;
            }
            using (var document = JsonDocument.Parse(File.ReadAllText(LanguageFilePath)))
            {
                foreach (var property in document.RootElement.EnumerateObject())
                    texts[property.Name] = property.Value.ToString();
            }
        }

        /// <summary>Null, with an error logged, when the language lacks the key.</summary>
        public string GetTextValue(string key)
        {
            string text;
            if (key != null && texts.TryGetValue(key, out text))
                return text;
            Debug.LogError("LanguageManager: no text for key " + key);
            return null;
        }

        public bool HasKey(string key)
        {
            return key != null && texts.ContainsKey(key);
        }
    }
}

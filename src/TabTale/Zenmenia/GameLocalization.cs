using System.Collections.Generic;
using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// The game's texts by key, read from the TextAsset "Localization/" + language (lines of
    /// key=value). A language without a table reads the English one; a key without a text reads
    /// as the key itself.
    /// </summary>
    public static class GameLocalization
    {
        const string DefaultLanguage = "language_en";

        static string s_Language = DefaultLanguage;
        static Dictionary<string, string> s_Texts;

        public static bool localizationHasBeenSet { get; set; }

        public static string language
        {
            get { return s_Language; }
            set
            {
                s_Language = value;
                s_Texts = null;
            }
        }

        public static string Get(string pKey)
        {
            if (s_Texts == null)
            {
                s_Texts = Load(s_Language) ?? Load(DefaultLanguage) ?? new Dictionary<string, string>();
            }
            string text;
            return s_Texts.TryGetValue(pKey, out text) ? text : pKey;
        }

        static Dictionary<string, string> Load(string pLanguage)
        {
            var asset = Resources.Load<TextAsset>("Localization/" + pLanguage);
            if (asset == null)
            {
                return null;
            }
            var texts = new Dictionary<string, string>();
            foreach (string line in asset.text.Split('\n'))
            {
                int eq = line.IndexOf('=');
                if (eq > 0)
                {
                    texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
            return texts;
        }
    }
}

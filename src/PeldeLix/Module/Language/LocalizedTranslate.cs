using System;
using System.Collections.Generic;
using PeldeLix.Libs.JSON;
using PeldeLix.Tools.Unity;

namespace PeldeLix.Module.Language
{
    /// <summary>
    /// Texts by key from a JSON file in StreamingAssets, each key holding its text per language
    /// code: {"Ranks": {"en": "Ranks", "fr": "Classements"}}.
    /// </summary>
    public static class LocalizedTranslate
    {
        private static Dictionary<string, WordTranslation> words;

        /// <summary>
        /// Loads the file; onInitialized, when given, runs once the texts are ready.
        /// </summary>
        public static void Init(Action onInitialized, string fileName)
        {
            UnityTools.GetStreamingAssetFile(fileName).Then(content =>
            {
                JSONObject json = JSON.Parse(content).AsObject;
                Dictionary<string, WordTranslation> loaded = new Dictionary<string, WordTranslation>();
                foreach (string key in json.Keys)
                {
                    loaded.Add(key, new WordTranslation(json[key].AsObject));
                }
                words = loaded;
                if (onInitialized != null)
                {
                    onInitialized();
                }
            });
        }

        public static bool IsInitialized()
        {
            return words != null;
        }

        /// <summary>
        /// The text of the key in the given language, or in the system's when language is null; a
        /// key the file lacks gives the key itself.
        /// </summary>
        public static string GetLocalized(string key, string language)
        {
            WordTranslation word;
            if (!words.TryGetValue(key, out word))
            {
                return key;
            }
            return word.TryGetTranslation(language ?? LanguageConverter.GetSystemLanguageFormated());
        }
    }
}

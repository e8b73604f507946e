/*
 * Maps the device's system language to a short language code using one of two tables. One table
 * has two entries and feeds the back end API. The other is a wider table used for the Language
 * Manager's JSON files. Both tables are built together on the first lookup. A language missing
 * from the chosen table falls back to that table's English entry, so callers always get a code
 * rather than null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PeldeLix.Module.Language
{
    /// <summary>
    /// Help to retrieve the system language if it's been supported.
    /// The default is english.
    /// </summary>
    public static class LanguageConverter
    {
        // The format use by the back end API
        private static Dictionary<SystemLanguage, string> supportedLanguageByBack;
        // The format use by the Language Manager 
        private static Dictionary<SystemLanguage, string> supportedLanguageLocal;

        /// <summary>
        /// The current system languages.
        /// </summary>
        public static SystemLanguage SystemLanguage
        {
            // Read from Unity on every access, not cached.
            get { return Application.systemLanguage; }
        }

        /// <summary>
        /// Gets the system language formated for the Back end API.
        /// Supported language are "fr" or "en"
        /// </summary>
        public static string GetSystemLanguageFormatedForBack()
        {
            return GetFromDictionnary(false);
        }

        /// <summary>
        /// Gets the system language formated to use with JSON file used by the Language Manager.
        /// </summary>
        public static string GetSystemLanguageFormated()
        {
            return GetFromDictionnary(true);
        }

        /// <summary>
        /// local selects the wider table. Example: on a German system the local lookup finds "de",
        /// while the back-end table has no German entry and falls back to "en".
        /// </summary>
        private static string GetFromDictionnary(bool local)
        {
            SystemLanguage sl = SystemLanguage;
            string res = null;

            // A null check on the chosen table builds both tables, because Initialize fills them
            // together; later calls with either flag find them set.
            if (GetDictionary(local) == null) Initialize();
            if (GetDictionary(local).TryGetValue(sl, out res))
            {
                return res;
            }

            // The fallback depends on English being present in both tables; without it the indexer
            // would throw KeyNotFoundException.
            return GetDictionary(local)[SystemLanguage.English];
        }

        /// <summary>
        /// true gives the Language Manager table and false the back-end table.
        /// </summary>
        private static Dictionary<SystemLanguage, string> GetDictionary(bool local)
        {
            return local ? supportedLanguageLocal : supportedLanguageByBack;
        }


        #region Initialization
        /// <summary>
        /// Both tables are rebuilt together, so a partly initialized state is never left behind by
        /// this method.
        /// </summary>
        private static void Initialize()
        {
            BackInit();
            LocalInit();
        }

        /// <summary>
        /// Only French and English are listed, so every other system language yields "en" for the
        /// back end.
        /// </summary>
        private static void BackInit()
        {
            supportedLanguageByBack = new Dictionary<SystemLanguage, string>();
            supportedLanguageByBack.Add(SystemLanguage.French, "fr");
            supportedLanguageByBack.Add(SystemLanguage.English, "en");
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so each SystemLanguage may appear only once
        /// here.
        /// </summary>
        private static void LocalInit()
        {
            supportedLanguageLocal = new Dictionary<SystemLanguage, string>();

            supportedLanguageLocal.Add(SystemLanguage.Afrikaans, "af");
            supportedLanguageLocal.Add(SystemLanguage.Arabic, "ar");
            supportedLanguageLocal.Add(SystemLanguage.Basque, "eu");
            supportedLanguageLocal.Add(SystemLanguage.Belarusian, "by");
            supportedLanguageLocal.Add(SystemLanguage.Bulgarian, "bg");
            supportedLanguageLocal.Add(SystemLanguage.Catalan, "ca");
            supportedLanguageLocal.Add(SystemLanguage.Chinese, "zh");
            supportedLanguageLocal.Add(SystemLanguage.Czech, "cs");
            supportedLanguageLocal.Add(SystemLanguage.Danish, "da");
            supportedLanguageLocal.Add(SystemLanguage.Dutch, "nl");
            supportedLanguageLocal.Add(SystemLanguage.English, "en");
            supportedLanguageLocal.Add(SystemLanguage.Estonian, "et");
            supportedLanguageLocal.Add(SystemLanguage.Faroese, "fo");
            supportedLanguageLocal.Add(SystemLanguage.Finnish, "fi");
            supportedLanguageLocal.Add(SystemLanguage.French, "fr");
            supportedLanguageLocal.Add(SystemLanguage.German, "de");
            supportedLanguageLocal.Add(SystemLanguage.Greek, "el");
            supportedLanguageLocal.Add(SystemLanguage.Hebrew, "iw");
            supportedLanguageLocal.Add(SystemLanguage.Hungarian, "hu");
            supportedLanguageLocal.Add(SystemLanguage.Icelandic, "is");
            supportedLanguageLocal.Add(SystemLanguage.Indonesian, "in");
            supportedLanguageLocal.Add(SystemLanguage.Italian, "it");
            supportedLanguageLocal.Add(SystemLanguage.Japanese, "ja");
            supportedLanguageLocal.Add(SystemLanguage.Korean, "ko");
            supportedLanguageLocal.Add(SystemLanguage.Latvian, "lv");
            supportedLanguageLocal.Add(SystemLanguage.Lithuanian, "lt");
            supportedLanguageLocal.Add(SystemLanguage.Norwegian, "no");
            supportedLanguageLocal.Add(SystemLanguage.Polish, "pl");
            supportedLanguageLocal.Add(SystemLanguage.Portuguese, "pt");
            supportedLanguageLocal.Add(SystemLanguage.Romanian, "ro");
            supportedLanguageLocal.Add(SystemLanguage.Russian, "ru");
            supportedLanguageLocal.Add(SystemLanguage.SerboCroatian, "sh");
            supportedLanguageLocal.Add(SystemLanguage.Slovak, "sk");
            supportedLanguageLocal.Add(SystemLanguage.Slovenian, "sl");
            supportedLanguageLocal.Add(SystemLanguage.Spanish, "es");
            supportedLanguageLocal.Add(SystemLanguage.Swedish, "sv");
            supportedLanguageLocal.Add(SystemLanguage.Thai, "th");
            supportedLanguageLocal.Add(SystemLanguage.Turkish, "tr");
            supportedLanguageLocal.Add(SystemLanguage.Ukrainian, "uk");
            // Unknown is mapped explicitly, giving the same "en" the fallback would return.
            supportedLanguageLocal.Add(SystemLanguage.Unknown, "en");
            supportedLanguageLocal.Add(SystemLanguage.Vietnamese, "vi");
        }
        #endregion
    }
}

/*
 * Holds one word's translations keyed by language code, loaded from a JSON object whose values are
 * strings. A lookup for an unknown key falls back to the "en" entry.
 */
using System.Collections.Generic;
using PeldeLix.Libs.JSON;

namespace PeldeLix.Module.Language
{
    public partial class WordTranslation : JSONBasedClass
    {
        Dictionary<string, string> translations;


        public WordTranslation(JSONObject json)
        {
            Init(json);
        }

        public string TryGetTranslation(string key)
        {
            string res;
            if (translations.TryGetValue(key, out res))
            {
                return res;
            }
            else
            {
                // If there is no "en" entry either, the indexer throws KeyNotFoundException.
                return translations["en"];
            }
        }

        public void Init(JSONObject json)
        {
            // Replaces any earlier translations; each JSON value is cast to string.
            translations = new Dictionary<string, string>();
            foreach (string key in json.Keys)
            {
                translations.Add(key, (string) json[key]);
            }
        }

        public override string ToString()
        {
            string res = string.Empty;
            foreach (KeyValuePair<string, string> keyValuePair in translations)
            {
                // Example: entries en→Hello and fr→Bonjour produce "{en, Hello} {fr, Bonjour} ".
                res = res + "{" + keyValuePair.Key + ", " + keyValuePair.Value + "} ";
            }
            return res;
        }
    }
}

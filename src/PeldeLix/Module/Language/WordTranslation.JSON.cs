/*
 * Builds a JSON object from the translations map, with each entry stored under its own key as a
 * quoted string.
 */
using System.Collections.Generic;
using PeldeLix.Libs.JSON;

namespace PeldeLix.Module.Language
{
    public partial class WordTranslation
    {
        public JSONObject ToJSON()
        {
            JSONObject json = new JSONObject();
            foreach (KeyValuePair<string, string> keyValuePair in translations)
            {
                json.Add(keyValuePair.Key, keyValuePair.Value);
            }
            return json;
        }
    }
}

/*
 * Keeps a promotion's links as a map from platform key to URL, read from a JSON object and written
 * back to one. GetURL picks one URL from that map in a fixed priority order. Both the click
 * handler and the model's validity check use that URL.
 */
using PeldeLix.Libs.JSON;
using System;
using System.Collections.Generic;

namespace PeldeLix.Module.CrossPromotion
{
    public class CrossPlaterformLinks : JSONBasedClass
    {
        private Dictionary<string, string> links;

        public CrossPlaterformLinks()
        {
            this.links = new Dictionary<string, string>();
        }

        public CrossPlaterformLinks(JSONObject json) : this()
        {
            Init(json);
        }

        /// <summary>
        /// Adds each key of the object to the existing map. Dictionary.Add throws if a key is
        /// already present, so a second Init with an overlapping key stops partway.
        /// </summary>
        public void Init(JSONObject json)
        {
            foreach(string key in json.Keys)
            {
                this.links.Add(key, json[key].AsString);
            }
        }

        public JSONObject ToJSON()
        {
            JSONObject json = new JSONObject();

            foreach (KeyValuePair<string, string> kvPair in links)
            {
                json.Add(kvPair.Key, kvPair.Value);
            }

            return json;
        }

        public bool TryGetValue(string key, out string url)
        {
            return links.TryGetValue(key, out url);
        }

        /// <summary>
        /// Returns the URL of the first key present in the order branch, android, web, ios, or null
        /// if none is. Example: a map with only web and ios returns the web URL.
        /// </summary>
        public string GetURL()
        {
            List<string> keyOrder = new List<string>
            {
                "branch",
                "android",
                "web",
                "ios"
            };

            foreach(string key in keyOrder)
            {
                if(links.ContainsKey(key))
                {
                    return links[key];
                }
            }

            return null;
        }

        public string GetPageIndex(string pageIndexKey)
        {
            throw new NotSupportedException();
        }
    }
}

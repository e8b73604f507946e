/*
 * Holds an organization's name and slug, read from and written back to the name and slug keys of a
 * JSON object. Page indexing is not supported and throws.
 */
using PeldeLix.Libs.JSON;
using System;

namespace PeldeLix.Module.CrossPromotion
{
    public class CrossPromotionOrganization : JSONBasedClass
    {
        public string Name { get; private set; }
        public string Slug { get; private set; }

        public CrossPromotionOrganization()
        {
        }

        public CrossPromotionOrganization(JSONObject json)
        {
            Init(json);
        }

        public void Init(JSONObject json)
        {
            Name = json["name"].AsString;
            Slug = json["slug"].AsString;
        }

        public JSONObject ToJSON()
        {
            return new JSONObject
            {
                { "name", Name },
                { "slug", Slug }
            };
        }

        public string GetPageIndex(string pageIndexKey)
        {
            throw new NotSupportedException();
        }
    }
}

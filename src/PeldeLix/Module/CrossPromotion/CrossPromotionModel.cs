/*
 * Parses one promotion entry from JSON into a name, slug, page index, icon URL, organization,
 * links and, when an ad type was given, the media for that type. InitWithCheck reports whether the
 * entry is usable. The display components then read Links and Media from it. The icon sprite is
 * downloaded on request and cached.
 */
using PeldeLix.Libs.JSON;
using UnityEngine;
using RSG;
using PeldeLix.API;

namespace PeldeLix.Module.CrossPromotion
{
    public class CrossPromotionModel : JSONBasedClass
    {
        public string Name { get; private set; }
        public string Slug { get; private set; }
        public CrossPromotionOrganization Organization { get; private set; }
        public CrossPlaterformLinks Links { get; private set; }
        public CrossPromotionMedias Media { get; private set; }
        private string AdsType;
        private string iconURL;
        public bool IsVideo { get; private set; }
        private string pageIndex;
        private Sprite sprite;

        public CrossPromotionModel()
        {
        }

        /// <summary>
        /// The ad type picks which media entry InitWithCheck reads. The parameterless constructor
        /// leaves it null, so Media stays null.
        /// </summary>
        public CrossPromotionModel(bool isVideo, string adsType)
        {
            IsVideo = isVideo;
            this.AdsType = adsType;
        }

        /// <summary>
        /// Returns false when icon_url, cross_promotion or its links are missing, or when no link
        /// matches GetURL's key list. The checks run in order, and fields read before a failing
        /// check keep their values, so a rejected entry can still carry Name, Slug and the page
        /// index.
        /// </summary>
        public bool InitWithCheck(JSONObject json)
        {
            Name = json["name"].AsString;
            Slug = json["slug"].AsString;
            this.pageIndex = (string) json["page_index"];
            if(!json.Has("icon_url"))
            {
                return false;
            }
            this.iconURL = json["icon_url"].AsString;
            JSONObject orga = json["organization"].AsObject;
            if(!json.Has("cross_promotion"))
            {
                return false;
            }
            JSONObject promo = json["cross_promotion"].AsObject;
            if(!promo.Has("links"))
            {
                return false;
            }
            JSONObject medias = promo["medias"].AsObject;
            JSONObject links = promo["links"].AsObject;
            this.Organization = new CrossPromotionOrganization(orga);
            this.Links = new CrossPlaterformLinks(links);
            if(this.AdsType != null)
            {
                this.Media = new CrossPromotionMedias(medias, this.AdsType);
            }
            if(this.Links.GetURL() == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Drops InitWithCheck's result, so an entry that fails the checks is still applied as far
        /// as it got.
        /// </summary>
        public void Init(JSONObject json)
        {
            InitWithCheck(json);
        }

        /// <summary>
        /// Writes organization and cross_promotion (medias and links) nested under an application
        /// key. Media must be non-null here, which needs an ad type at construction.
        /// </summary>
        public JSONObject ToJSON()
        {
            JSONObject root = new JSONObject();
            JSONObject application = new JSONObject();
            JSONObject organization = this.Organization.ToJSON();
            JSONObject cross_promotion = new JSONObject();
            JSONObject medias = this.Media.ToJSON();
            JSONObject links = this.Links.ToJSON();
            cross_promotion.Add("medias", medias);
            cross_promotion.Add("links", links);
            application.Add("organization", organization);
            application.Add("cross_promotion", cross_promotion);
            root.Add("application", application);
            return root;
        }

        public IPromise<Sprite> GetIcon()
        {
            if(this.sprite != null)
            {
                return Promise<Sprite>.Resolved(this.sprite);
            }

            return PeldeLix.API.SDK.Instance.Media.DownloadSprite(this.iconURL).Then(sprite => this.sprite = sprite);
        }

        /// <summary>
        /// Ignores the key argument and returns the value read from page_index for any key.
        /// </summary>
        public string GetPageIndex(string pageIndexKey)
        {
            return pageIndex;
        }
    }
}

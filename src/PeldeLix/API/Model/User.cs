/*
 * Holds a player profile read from a backend JSON object and written back to one, and resolves the
 * player's picture. Init and ToJSON are paired: ToJSON writes the key spellings Init tries first,
 * such as firstname rather than first_name. It also keeps the raw gender text rather than the
 * parsed number. ProfilePicture picks a download source from those fields.
 */
using PeldeLix.API.NET;
using PeldeLix.Libs.JSON;
using RSG;
using UnityEngine;

namespace PeldeLix.API.Model
{
    public class User : JSONBasedClass
    {
        #region PROPERTIES
        public string Id { get; private set; }
        public string FirstName { get; private set; }
        public string LastName { get; private set; }
        public string Slug { get; private set; }
        public string FacebookId { get; private set; }
        public string Birthdate { get; private set; }
        public int Gender { get; private set; }
        public bool UpdatedUserName { get; private set; }
        public bool IsFacebookOpponent { get; private set; }
        /// <summary>
        /// True whenever a Facebook id is present. It is independent of IsFacebookOpponent, which
        /// comes from its own key.
        /// </summary>
        public bool IsFacebook { get { return null != FacebookId; } }
        public string PictureUrl { get; private set; }
        #endregion

        #region FIELDS
        private string pageIndex;
        private string genderText;
        private string name;
        #endregion

        #region INITIALIZATION
        public User ()
        {
        }
        public User (JSONObject json)
        {
            Init (json);
        }
        #endregion

        #region ACTIONS
        public void Init(JSONObject json)
        {
            Id = json ["id"];
            Slug = json ["slug"];
            FacebookId = json ["facebook_id"];
            Birthdate = json ["birthdate"];
            genderText = json ["gender"];
            pageIndex = json ["page_index"];
            // Gender is parsed from its text. A missing value gives 0, and text that isn't an
            // integer makes int.Parse throw a FormatException out of Init.
            Gender = genderText == null ? 0 : int.Parse (genderText);
            // The alternate key spelling is read only when the first lookup yields null.
            FirstName = json ["firstname"] ?? json ["first_name"];
            LastName = json ["lastname"] ?? json ["last_name"];
            IsFacebookOpponent = json ["isFacebook"].AsBool;
            UpdatedUserName = json ["updated_username"].AsBool;
            name = json ["name"];
            // Without a name key, the display name is built from the parts. Firstname X with
            // lastname Y gives "X Y"; X alone gives "X " with a trailing space; Y alone gives "Y";
            // neither gives an empty string.
            if (null == name)
            {
                name = !string.IsNullOrEmpty (FirstName) ? FirstName + " " : string.Empty;
                name += !string.IsNullOrEmpty (LastName) ? LastName : string.Empty;
            }
            PictureUrl = json ["picture_url"];
        }

        public JSONObject ToJSON ()
        {
            JSONObject res = new JSONObject ();
            res.Add ("id", Id);
            res.Add ("firstname", FirstName);
            res.Add ("lastname", LastName);
            res.Add ("slug", Slug);
            res.Add ("name", name);
            res.Add ("page_index", pageIndex);
            res.SafeAccumulate ("birthdate", Birthdate)
            .SafeAccumulate ("gender", genderText)
            .SafeAccumulate ("facebook_id", FacebookId)
            .SafeAccumulate ("picture_url", PictureUrl)
            .SafeAccumulate ("isFacebook", IsFacebookOpponent)
            .SafeAccumulate ("updated_username", UpdatedUserName);
            return res;
        }

        /// <summary>
        /// Each read starts a new request. PictureUrl wins over the Facebook id, and with neither
        /// the returned promise is already rejected with FORBIDDEN_ACTION.
        /// </summary>
        public IPromise<Sprite> ProfilePicture
        {
            get
            {
                if (null != PictureUrl)
                {
                    return SDK.Instance.Media.DownloadProfilePicture (PictureUrl);
                }
                if (IsFacebook)
                {
                    return SDK.Instance.Media.DownloadProfilePictureFacebook (FacebookId);
                }
                else
                {
                    return Promise<Sprite>.Rejected (new PeldeLixError (ERROR_STATUS.FORBIDDEN_ACTION, "Can't find url."));
                }
            }
        }
        #endregion

        #region FUNCTIONS
        /// <summary>
        /// Returns the page_index value stored by Init, whatever key is passed.
        /// </summary>
        public string GetPageIndex(string pageIndexKey)
        {
            return pageIndex;
        }
        #endregion

        #region OVERRIDES
        public override string ToString ()
        {
            // Because ProfilePicture is among the format arguments, every call runs that getter
            // and may start a download.
            return string.Format ("[User: Id={0}, FirstName={1}, LastName={2}, Slug={3}, FacebookId={4}, Birthdate={5}, Gender={6}, UpdatedUserName={7}, IsFacebookOpponent={8}, IsFacebook={9}, PictureUrl={10}, ProfilePicture={11}]", Id, FirstName, LastName, Slug, FacebookId, Birthdate, Gender, UpdatedUserName, IsFacebookOpponent, IsFacebook, PictureUrl, ProfilePicture);
        }
        #endregion
    }
}

/*
 * Keeps the player's session in the data cache under one key: the constructor restores it, and
 * every Init or Close saves it back. The device id survives later Inits and is generated once as a
 * GUID when none is stored, while id and token come and go. IsOpen follows the id.
 */
using System;
using PeldeLix.Libs.JSON;
using PeldeLix.Module.Cache;

namespace PeldeLix.API
{
    public class Session : JSONBasedClass
    {
        #region FIELDS
        private static readonly string CACHE_KEY = "UserSession";
        #endregion

        #region INITIALIZATION
        public Session()
        {
            Init (DataCache.GetJSONObject (CACHE_KEY));
        }
        #endregion

        #region PROPERTIES
        public string DeviceId { get; private set; }
        public string Id { get; private set; }
        public string Token { get; private set; }
        public string Now { get; private set; }
        public bool IsAnonymous { get; private set; }

        public bool IsOpen { get { return null != Id; } }
        #endregion

        #region ACTIONS
        public void Init(JSONObject json)
        {
            // A null object, as on a first launch with an empty cache, leaves the fields unset and
            // leads to a new device id below.
            if (null == json)
            {
                json = new JSONObject ();
            }
            Id = json ["id"];
            Token = json ["token"];
            Now = json ["now"];
            IsAnonymous = json ["isAnonymous"].AsBool;
            // Only a missing device id is replaced, so reinitializing with another reply keeps the
            // device id this object already has.
            if (null == DeviceId)
                DeviceId = json ["deviceId"];
            if (null == DeviceId)
                DeviceId = System.Guid.NewGuid ().ToString ();
            Save ();
        }

        public JSONObject ToJSON()
        {
            JSONObject res = new JSONObject ();
            res.Accumulate ("deviceId", DeviceId)
                .Accumulate ("id", Id)
                .Accumulate ("token", Token)
                .Accumulate ("now", Now)
                .Accumulate ("isAnonymous", IsAnonymous);
            return res;
        }

        public void Save()
        {
            DataCache.CacheJSONObject (ToJSON(), CACHE_KEY);
        }

        public void Close()
        {
            // DeviceId, Now and IsAnonymous stay, so later requests still carry the device id.
            Id = null;
            Token = null;
            Save ();
        }
        #endregion

        #region FUNCTIONS
        public string GetPageIndex(string pageIndexKey)
        {
            return null;
        }
        #endregion

        #region OVERRIDES
        public override string ToString ()
        {
            return string.Format ("[Session: DeviceId={0}, Id={1}, Token={2}, Now={3}, IsAnonymous={4}, IsOpen={5}]", DeviceId, Id, Token, Now, IsAnonymous, IsOpen);
        }
        #endregion
    }
}

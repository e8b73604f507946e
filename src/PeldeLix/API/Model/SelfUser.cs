/*
 * Extends the user model with the signed-in player's own data: coins, best score, friend count,
 * anonymous flag and private settings. Init and ToJSON hide the User versions with new rather than
 * overriding them, so they run only when called through a SelfUser-typed reference. Each of them
 * first calls the base version and then reads or writes the extra keys.
 */
using System;
using PeldeLix.API.NET;
using PeldeLix.Libs.JSON;
using RSG;
using UnityEngine;

namespace PeldeLix.API.Model
{
    public class SelfUser : User
    {
        #region PROPERTIES
        public int Coins { get; private set; }
        public int BestScore { get; private set; }
        public int NbFriends { get; private set; }
        public bool IsAnonymous { get; private set; }
        #endregion

        #region FIELDS
        private string language;
        private bool hardLanguage;
        private int notificationUnseen;
        #endregion

        #region INITIALIZATION
        public SelfUser()
        {
        }

        /// <summary>
        /// Calls SelfUser.Init. The implicit base constructor is the empty User(), so base fields
        /// are filled only through that Init call.
        /// </summary>
        public SelfUser(JSONObject json)
        {
            Init (json);
        }
        #endregion

        #region ACTIONS
        public new void Init (JSONObject json)
        {
            base.Init (json);

            NbFriends = json ["friendship_friends"].AsInt;
            IsAnonymous = json ["isAnonymous"].AsBool;

            // Id comes from base.Init above. Without an id, the private fields, Coins and
            // BestScore keep their defaults.
            if (null != Id)
            {
                language = json ["language"];
                hardLanguage = json ["hard_language"].AsBool;
                Coins = json ["coins"].AsInt;
                notificationUnseen = json ["not_seen"].AsInt;
                BestScore = json ["best_score"].AsInt;
            }
        }

        public new JSONObject ToJSON ()
        {
            JSONObject res = base.ToJSON ();
            res.Add ("friendship_friends", NbFriends);
            res.Add ("isAnonymous", IsAnonymous);

            // The private keys are written only when this user is the open session's user.
            // Serializing another player's profile, or serializing after the session closes,
            // leaves them out.
            if (null != Id && SDK.Instance.Account.Session.IsOpen && Id.Equals (SDK.Instance.Account.Session.Id)) {
                res
                    .SafeAccumulate ("language", language)
                    .SafeAccumulate ("hard_language", hardLanguage)
                    .SafeAccumulate ("coins", Coins)
                    .SafeAccumulate ("not_seen", notificationUnseen)
                    .SafeAccumulate ("best_score", BestScore);
            }
            return res;
        }
        #endregion

        #region OVERRIDES
        public override string ToString ()
        {
            return base.ToString () + string.Format ("[SelfUser: Coins={0}, BestScore={1}, NbFriends={2}, IsAnonymous={3}]", Coins, BestScore, NbFriends, IsAnonymous);
        }
        #endregion
    }
}

using PeldeLix.API.Model;
using PeldeLix.API.NET;
using PeldeLix.Libs.JSON;
using RSG;

namespace PeldeLix.API
{
    /// <summary>
    /// The player's account on the backend: the session kept in the local cache, the anonymous
    /// login of the device and the signed-in player's profile.
    /// </summary>
    public class Account
    {
        #region INITIALIZATION
        public Account()
        {
            Session = new Session ();
        }
        #endregion

        #region PROPERTIES
        public Session Session { get; private set; }
        #endregion

        #region ACTIONS
        /// <summary>
        /// Posts the device (Request adds its id) and opens the session from the answer's id,
        /// token, now and isAnonymous. Called by SDK.Init, so it does not wait for the SDK.
        /// </summary>
        public IPromise<LoginResponse> CreateAnonymous()
        {
            return Request.Post ("/user/create/anonymous", null, false)
                .Then (response =>
                {
                    Session.Init (response.Data);
                    return new LoginResponse (response);
                });
        }

        /// <summary>
        /// Rejects when the backend refuses the session.
        /// </summary>
        public IPromise<SelfUser> ReloadMyself()
        {
            return Request.Post ("/user/get/me", null, false)
                .Then (response => new SelfUser (response.Data ["user"].AsObject));
        }
        #endregion
    }
}

/*
 * Wraps the backend's reply envelope of status, data and errors, keeping the raw JSON alongside
 * typed fields. The parameterless constructor builds a success envelope. LoginResponse reparses
 * any response's JSON and adds two login fields from its data.
 */
using PeldeLix.Libs.JSON;

namespace PeldeLix.API.NET {

    public class APIResponse
    {
        #region PROPERTIES
        public PELDELIX_STATUS Status { get; private set; }
        public JSONObject Data { get; private set; }
        public System.Collections.Generic.List<PeldeLixError> Errors { get; private set; }

        public JSONObject JSON { get; private set;}
        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// JSON and the typed properties start with separate empty data objects. Only a reparse
        /// through the other constructor, as LoginResponse does, ties Data to the object inside
        /// JSON.
        /// </summary>
        public APIResponse()
        {
            JSON = new JSONObject ();
            JSON.Add ("status", (int)PELDELIX_STATUS.SUCCESS);
            JSON.Add ("data", new JSONObject ());
            JSON.Add ("errors", new JSONArray ());
            Status = PELDELIX_STATUS.SUCCESS;
            Data = new JSONObject ();
            Errors = new System.Collections.Generic.List<PeldeLixError> ();
        }

        public APIResponse(JSONObject json)
        {
            JSON = json;
            // The status integer is cast straight to PELDELIX_STATUS, so an unlisted number gives
            // an unnamed enum value for which IsSuccess is false.
            Status = (PELDELIX_STATUS)json ["status"].AsInt;
            // Data is null when the data entry isn't a JSON object; ToString and LoginResponse
            // both check for that.
            Data = json ["data"] as JSONObject;
            Errors = new System.Collections.Generic.List<PeldeLixError> ();
            foreach (JSONNode error in json ["errors"].AsArray)
            {
                Errors.Add (new PeldeLixError (error.AsObject));
            }
        }
        #endregion

        #region OVERRIDES
        public override string ToString ()
        {
            string msg = "Status : " + Status.ToString () + "\nData : " + (Data == null ? "null" : Data.ToString ()) + "\n";
            msg += "Errors : ";
            foreach (PeldeLixError error in Errors)
            {
                msg += "\tCode : " + error.Status + "\n" + "\tMessage : " + error.Message + "\n";
            }
            return msg;
        }
        #endregion

        #region FUNCTIONS
        public bool IsSuccess { get { return Status == PELDELIX_STATUS.SUCCESS; } }
        #endregion
    }

    public class LoginResponse : APIResponse {
        /// <summary>
        /// One shared instance built from an empty success envelope; SDK.Init hands it out when no
        /// login reply is returned.
        /// </summary>
        public static readonly LoginResponse ValidResponse = new LoginResponse(new APIResponse());

        #region CONSTRUCTORS
        public LoginResponse(APIResponse response) : base(response.JSON)
        {
            // Without a data object, IsNewUser stays false and MergeFrom stays null.
            if (null == response.Data)
            {
                return;
            }
            IsNewUser = response.Data ["new_user"].AsBool;
            MergeFrom = response.Data ["mergeFrom"];
        }
        #endregion

        #region PROPERTIES
        public string MergeFrom { get; private set; }
        public bool IsNewUser { get; private set; }
        #endregion
    }
}

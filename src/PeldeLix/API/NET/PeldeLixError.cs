/*
 * An exception carrying a backend error code and message, built either from an error entry's code
 * and message keys or directly from a status and text.
 */
using PeldeLix.Libs.JSON;

namespace PeldeLix.API.NET {
    
    public class PeldeLixError : System.Exception
    {
        #region CONSTRUCTORS
        public PeldeLixError(JSONObject json) : base(json ["message"])
        {
            code = (ERROR_STATUS)json ["code"].AsInt;
        }

        public PeldeLixError(ERROR_STATUS status, string message) : base(message)
        {
            code = status;
        }
        #endregion

        #region PROPERTIES
       public ERROR_STATUS Status { get { return code; } private set { code = value; } }
        #endregion

        #region ATTRIBUTES
        private ERROR_STATUS code;
        #endregion
    }
}

namespace PeldeLix.API.NET {

    /// <summary>
    /// The code of a PeldeLixError; the backend answers its own codes in the same numbering.
    /// </summary>
    public enum ERROR_STATUS
    {
        FORBIDDEN_ACTION = 403,
        UNKNOWN_ERROR = 500,
        NETWORK_ERROR = 503
    }
}

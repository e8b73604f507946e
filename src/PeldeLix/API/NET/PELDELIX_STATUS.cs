namespace PeldeLix.API.NET {

    /// <summary>
    /// The status of a backend envelope; only SUCCESS counts as a success.
    /// </summary>
    public enum PELDELIX_STATUS
    {
        ERROR = 0,
        SUCCESS = 1
    }
}

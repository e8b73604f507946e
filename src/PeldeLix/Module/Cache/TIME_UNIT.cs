namespace PeldeLix.Module.Cache
{
    /// <summary>
    /// Each unit's length in milliseconds, which DataCache multiplies a lifetime by.
    /// </summary>
    public enum TIME_UNIT
    {
        Milliseconds = 1,
        Seconds = 1000,
        Hours = 3600000
    }
}

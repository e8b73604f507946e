namespace PeldeLix.Libs.JSON
{
    /// <summary>
    /// A model that DataCache can store: ToJSON writes the keys that Init reads back.
    /// </summary>
    public interface JSONBasedClass
    {
        void Init (JSONObject json);

        JSONObject ToJSON ();

        /// <summary>
        /// The cursor of the page the model came from; null for models that are not paged.
        /// </summary>
        string GetPageIndex (string pageIndexKey)
        {
            return null;
        }
    }
}

/*
 * Keeps the key passed to Init in a static field.
 */
namespace PeldeLix.API
{
    public static class Encryption
    {
        #region FIELDS
        private static string key;
        #endregion

        #region ACTIONS
        public static void Init (string key)
        {
            Encryption.key = key;
        }
        #endregion
    }
}

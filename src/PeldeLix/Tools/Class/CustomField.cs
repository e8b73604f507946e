namespace PeldeLix.Tools.Class
{
    /// <summary>
    /// Customisable field class which allows json utility save.
    /// </summary>
    public abstract class CustomField<T>
    {
        /// <summary>
        /// The associated key of the field.
        /// </summary>
        public string key;
        /// <summary>
        /// The value by the key, relative of this field.
        /// </summary>
        public T value;
    }
}

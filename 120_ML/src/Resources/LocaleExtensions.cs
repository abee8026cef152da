namespace ML.Resources
{
    internal static class LocaleExtensions
    {
        /// <summary>
        /// The text of the key in the user's language; a key without one gives the text it is called
        /// on, or the key itself when that is empty.
        /// </summary>
        internal static string Locale(this string text, string key)
        {
            var translated = LoadTexst.Instance.GetLangValue(key);
            return translated != key || string.IsNullOrEmpty(text) ? translated : text;
        }
    }
}

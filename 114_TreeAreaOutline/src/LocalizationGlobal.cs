namespace TreeAreaOutline
{
    /// <summary>
    /// Translates a key through <see cref="LocalizationHelper"/>.
    /// </summary>
    internal static class LocalizationGlobal
    {
        internal static string GetLocalizationGlobal(this string key)
        {
            return LocalizationHelper.Localize(key);
        }
    }
}

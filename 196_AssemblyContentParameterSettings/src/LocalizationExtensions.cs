namespace AssemblyContentParameterSettings
{
    /// <summary>
    /// Translates a key through the add-in's <see cref="Localizer"/>.
    /// </summary>
    internal static class LocalizationExtensions
    {
        internal static string Localize(this string key)
        {
            return Localizer.Translate(key);
        }
    }
}

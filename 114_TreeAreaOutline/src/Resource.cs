namespace TreeAreaOutline
{
    /// <summary>
    /// The pick prompts' texts, translated through <see cref="LocalizationHelper"/>.
    /// </summary>
    internal static class Resource
    {
        /// <summary>The prompt of the point and rectangle picks.</summary>
        internal static string PickPoints => LocalizationHelper.Localize("Pick points to outline");

        /// <summary>The message a rectangle pick ends with.</summary>
        internal static string PickRectangleWasEnded => LocalizationHelper.Localize("PickRectangleWasEnded");
    }
}

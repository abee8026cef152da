namespace WizardPickObjects.MultiPickObject.Resources
{
    /// <summary>
    /// The names of the session's transactions.
    /// </summary>
    internal static class WPObRes
    {
        internal static string pickElsCategoryType => "Pick elements";

        internal static string pickObject => "Pick object";

        internal static string pickRectangle => "Pick by rectangle";
    }
}

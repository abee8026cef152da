namespace ImportList.Common.LanguagesResources.messageBoxLng
{
    /// <summary>
    /// The maker's hidden message texts: the encrypted strings are not shipped, so each comes back as its key.
    /// </summary>
    internal static class MessageBoxesCommon
    {
        public static string _12 => "#12";

        public static string _183 => "#183";
    }
}

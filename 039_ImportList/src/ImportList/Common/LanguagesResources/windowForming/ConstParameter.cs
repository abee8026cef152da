namespace ImportList.Common.LanguagesResources.windowForming
{
    /// <summary>
    /// The maker's hidden window texts: the encrypted strings are not shipped, so each comes back as its key.
    /// </summary>
    internal static class ConstParameter
    {
        public static string _479 => "#479";

        public static string _480 => "#480";
    }
}

namespace FilledRegionMy.Common
{
    /// <summary>
    /// Names shared by the filled-region tools.
    /// </summary>
    public static class CommonUtils
    {
        /// <summary>
        /// The environment variable that holds a path inside an earlier installation; its folder
        /// holds the language folder when the current installation has none.
        /// </summary>
        public const string OldEnvPath = "FilledRegionMy_Path";
    }
}

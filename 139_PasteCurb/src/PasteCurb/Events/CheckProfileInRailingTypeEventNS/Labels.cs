namespace PasteCurb.Events.CheckProfileInRailingTypeEventNS
{
    /// <summary>
    /// Names of the railing type profile check.
    /// </summary>
    public static class Labels
    {
        public const string RemoveCurbTransaction = "CheckProfileInRailingType";

        public const string CheckProfileInRailingTypeHandlerName = "CheckProfileInRailingTypeHandler";
    }
}

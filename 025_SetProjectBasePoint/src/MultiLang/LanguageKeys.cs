namespace SetProjectBasePoint.MultiLang
{
    /// <summary>
    /// The names of the window texts in MultiLangResources that the main window reads.
    /// </summary>
    public static class LanguageKeys
    {
        public const string AcquirePointsByClicking = "textBehindPickFewPoints";
        public const string AcquirePointsFromRefPoints = "textBehindSelectLinkOrPointCloud";
        public const string ConvertSharedToInternal = "textBehindLocalCS";
        public const string ExtraActionWithShared = "textBehindAcquireFrom";
        public const string TakenFromLinkFile = "textBehindAcquireFromLink";
        public const string TakenFromPoints = "textBehindAsSpecifiedInPoints";
    }
}

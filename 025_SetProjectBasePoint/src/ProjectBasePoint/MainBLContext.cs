namespace SetProjectBasePoint.ProjectBasePoint
{
    /// <summary>
    /// The names of MainBL's transactions and transaction groups, as the undo list shows them.
    /// </summary>
    public static class MainBLContext
    {
        public const string currentGroupName = "Return survey point";
        public const string currentTransactName = "Unclip survey point";
        public const string resetBackTransactName = "Clip survey point";
        public const string setLatAndLongTransactName = "Set latitude and longitude";
        public const string setLevelTransactionName = "Set sea level";
        public const string surveyPointReset3Name = "Unclip survey point";
        public const string surveyPointReset4Name = "Clip survey point";
        public const string surveyPointTGName = "Set survey point";
        public const string surveyPointTransactionName = "Move survey point";
    }
}

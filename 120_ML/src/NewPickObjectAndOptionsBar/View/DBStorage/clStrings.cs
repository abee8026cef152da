namespace ML.NewPickObjectAndOptionsBar.View.DBStorage
{
    /// <summary>
    /// Groups of the elevation base list: the base points and the levels, grouped by clLevelType's
    /// GroupName; the group titles are in the user's language, each name standing for itself.
    /// </summary>
    public static class clStrings
    {
        public static string objects => LoadTexst.Instance.GetLangValue(nameof(objects));

        public static string levelsGroup => LoadTexst.Instance.GetLangValue(nameof(levelsGroup));

        public const string GroupName = nameof(View.Entities.clLevelType.GroupName);
    }
}

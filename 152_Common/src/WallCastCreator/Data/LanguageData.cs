namespace WallCastCreator.Data
{
    /// <summary>
    /// The names the cast creator gives its transactions.
    /// </summary>
    public static class LanguageData
    {
        public static string Tg_AddWall = "Add wall casts";
    }
}

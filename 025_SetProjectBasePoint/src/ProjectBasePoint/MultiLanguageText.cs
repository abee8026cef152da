namespace SetProjectBasePoint.ProjectBasePoint
{
    /// <summary>
    /// The name of the transaction that writes the project position, as the undo list shows it.
    /// </summary>
    public static class MultiLanguageText
    {
        public const string Trans_Name_Group = "Set project base point";
    }
}

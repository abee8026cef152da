namespace ImportList.Common.DimensionUnits
{
    /// <summary>
    /// Texts shared by the import's dialogs.
    /// </summary>
    internal static class CommonLocalization
    {
        public const string warning = "Предупреждение";
    }
}

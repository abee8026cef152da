namespace ImportList.Common.DimensionUnits
{
    /// <summary>
    /// Texts of the family import's warnings, in the language of its own messages.
    /// </summary>
    internal static class localLanguageTranslation
    {
        public const string pleaseRepeat = "Выделите столбец и повторите импорт.";

        public const string checkMultivaluedCellsInEnvironment = "Строки без координат пропущены: проверьте ячейки с несколькими значениями.";
    }
}

namespace ImportList.Common
{
    /// <summary>
    /// The table's tick column, which the table readers add first.
    /// </summary>
    internal static class AppConstants
    {
        public const string SelectedColumnName = "*";
    }
}

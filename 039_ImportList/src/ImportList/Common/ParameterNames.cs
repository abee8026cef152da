namespace ImportList.Common
{
    /// <summary>
    /// The names of the planting families' length parameters that size the plan symbol.
    /// </summary>
    internal static class ParameterNames
    {
        public const string SymbolSize = "Symbol Size";

        public const string ScaleFactor = "Scale Factor";
    }
}

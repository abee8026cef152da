namespace CutFillCalculation.Entities
{
    /// <summary>
    /// Naming of the temporary variable-thickness toposolid type the calculation creates (and rolls
    /// back).
    /// </summary>
    public static class VariableTypeSettings
    {
        public const string VariableTypeMark = "CutFillVariable_";
    }
}

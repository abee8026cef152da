internal sealed partial class AnalysisSchemeExporter : IDuplicateNameResolver
{
    /// <summary>
    /// Takes no arguments and sets no state.
    /// </summary>
    public AnalysisSchemeExporter()
    {
    }
}

namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Document cleaner with no members of its own.
/// </summary>
internal sealed class EmptyTopoPlaceholder : IDocumentCleaner
{
}

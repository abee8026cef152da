namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Stateless implementation of IPathGrouper that takes no dependencies.
/// </summary>
internal sealed class ElementRecordWriter : IPathGrouper
{
    public ElementRecordWriter()
    {
    }
}

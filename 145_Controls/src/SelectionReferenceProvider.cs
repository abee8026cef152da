namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Stateless class with only an empty constructor; it implements ILinkFinder.
/// </summary>
internal sealed class SelectionReferenceProvider : ILinkFinder
{
    public SelectionReferenceProvider()
    {
    }
}

namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Implementation of IElementRelationLinker with no injected state.
/// </summary>
internal sealed class IntersectingElementFilter : IElementRelationLinker
{
    public IntersectingElementFilter()
    {
    }

}

/// <summary>
/// Implementation of IElementRelationLinker with no injected state.
/// </summary>
internal sealed class IntersectingElementFilter : IElementRelationLinker
{
    public IntersectingElementFilter()
    {
    }

}

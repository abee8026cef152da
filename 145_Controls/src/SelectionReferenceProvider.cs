/// <summary>
/// Stateless class with only an empty constructor; it implements ILinkFinder.
/// </summary>
internal sealed class SelectionReferenceProvider : ILinkFinder
{
    public SelectionReferenceProvider()
    {
    }
}

/// <summary>
/// Stateless implementation of IPathGrouper that takes no dependencies.
/// </summary>
internal sealed class ElementRecordWriter : IPathGrouper
{
    public ElementRecordWriter()
    {
    }
}

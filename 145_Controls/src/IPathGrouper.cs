/// <summary>
/// Each inner list is one group of items.
/// </summary>
internal interface IPathGrouper
{
    IList<List<ElementInfo>> GroupPaths(IList<ElementInfo> items);
}

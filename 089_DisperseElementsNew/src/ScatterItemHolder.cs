/*
 * Holds one PointNode list; SetItems stores the given list, and GetItems returns that same
 * instance.
 */
using DisperseElementsNew.Common;
using System.Collections.Generic;

internal sealed class ScatterItemHolder
{
    private List<PointNode> _items = new List<PointNode>();

    public List<PointNode> GetItems()
    {
        return _items;
    }

    public void SetItems(List<PointNode> items)
    {
        _items = items;
    }
}

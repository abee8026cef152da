using System.Collections.Generic;
using System.Linq;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class ItemDeque
{
    private LinkedList<EdgeNode> items = new();

    public ItemDeque(EdgeNode node) => items.AddFirst(node);

    /// <summary>The nodes in walk order.</summary>
    public ItemDeque(IEnumerable<EdgeNode> nodes) => items = new LinkedList<EdgeNode>(nodes);

    /// <summary>
    /// The constructor always adds one node and nothing removes any, so First and Last are never
    /// null here.
    /// </summary>
    public EdgeNode GetLast() => items.Last.Value;

    public EdgeNode GetFirst() => items.First.Value;

    public int CountItems() => items.Count;

    public void AddLast(EdgeNode node) => items.AddLast(node);

    public void AddFirst(EdgeNode node) => items.AddFirst(node);

    /// <summary>
    /// Returns a copy in order from first to last, so later changes to the deque do not affect it.
    /// </summary>
    public IList<EdgeNode> ToList() => items.ToList();
}

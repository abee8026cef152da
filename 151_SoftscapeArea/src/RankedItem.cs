namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names

/// <summary>
/// An item with its index and the key it is ordered by (CurveLoopOffsetter.TrimOverlaps: a loop,
/// its position and its area).
/// </summary>
internal sealed class RankedItem<TItem, TIndex, TKey>
{
    private readonly TItem item;
    private readonly TIndex index;
    private readonly TKey key;

    public RankedItem(TItem item, TIndex index, TKey key)
    {
        this.item = item;
        this.index = index;
        this.key = key;
    }

    /// <summary>The item.</summary>
    public TItem wj() => item;

    /// <summary>The ordering key.</summary>
    public TKey yx() => key;
}

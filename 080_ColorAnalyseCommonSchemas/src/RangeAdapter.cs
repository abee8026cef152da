/// <summary>
/// Extends RangeBase, implements IMeshColorMapper and holds the IViewSetup given to its
/// constructor.
/// </summary>
internal sealed class RangeAdapter : RangeBase, IMeshColorMapper
{
    private readonly IViewSetup _rangeDict;

    public RangeAdapter(IViewSetup rangeDict)
    {
        _rangeDict = rangeDict;
    }
}

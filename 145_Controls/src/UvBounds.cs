using Autodesk.Revit.DB;

/// <summary>
/// Immutable pair of UV points taken as given; their ordering is not checked.
/// </summary>
internal sealed class UvBounds
{
    private readonly UV _first;
    private readonly UV _last;
    public UvBounds(UV first, UV last)
    {
        _first = first;
        _last = last;
    }
}

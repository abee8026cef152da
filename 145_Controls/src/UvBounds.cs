using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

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

using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Tools;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Keeps a point, its index and a copy with elevation set to 0, so plan-view comparisons can ignore
/// height.
/// </summary>
internal sealed class IndexedPoint
{
    private readonly XYZ position;
    private readonly int index;
    private readonly XYZ flatPosition;

    public IndexedPoint(XYZ point, int index)
    {
        position = point;
        this.index = index;
        // Computed once here so repeated flat lookups do not rebuild the point.
        flatPosition = GeomUtils.SetElevation(point, 0.0);
    }

    public XYZ GetPosition() => position;

    public int GetIndex() => index;

    public XYZ GetFlatPosition() => flatPosition;
}

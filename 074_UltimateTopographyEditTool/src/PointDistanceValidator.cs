/*
 * Checks that every point of a topography surface lies less than 29999 from the origin, and calls
 * Refresh when one does not.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class PointDistanceValidator : ISurfaceValidator
{
    private readonly IRefreshable2 refreshable;
    private TopographySurface surface;
    public PointDistanceValidator(IRefreshable2 refreshable)
    {
        this.refreshable = refreshable;
    }
    public bool __ncdc09ffadb46cd250486f37a(TopographySurface surface)
    {
        // A null surface counts as passing, and the previously stored surface is kept.
        if (surface == null)
        {
            return true;
        }
        this.surface = surface;
        return this.ArePointsInRange();
    }
    private bool ArePointsInRange()
    {
        // All stops at the first point whose length is 29999 or more.
        bool inRange = this.surface.GetPoints().All<XYZ>(this.IsInRange);
        if (inRange == false)
        {
            this.refreshable.Refresh();
        }
        return inRange;
    }
    private bool IsInRange(XYZ point)
    {
        return point.GetLength() < 29999d;
    }
}

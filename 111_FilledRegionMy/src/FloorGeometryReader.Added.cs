using System.Linq;
using Autodesk.Revit.DB;

// Members of FloorGeometryReader that its callers name and no part holds.
internal sealed partial class FloorGeometryReader
{
    /// <summary>
    /// The floor's geometry other than its solids (its loose curves and meshes), as the loop
    /// builder's reader takes it.
    /// </summary>
    private static bool GeometryObjectFilter(GeometryObject geometryObject)
    {
        return !(geometryObject is Solid);
    }

    /// <summary>
    /// A loop that does not close asks for the boundary to be read again.
    /// </summary>
    private static bool CurveLoopFilter(CurveLoop loop)
    {
        return loop.IsOpen();
    }

    /// <summary>
    /// Only closed loops can bound a filled region.
    /// </summary>
    private static bool ValidLoopFilter(CurveLoop loop)
    {
        return !loop.IsOpen();
    }

    /// <summary>
    /// The loop without its degenerate (zero-length) curves.
    /// </summary>
    private static CurveLoop LoopSelector(CurveLoop loop)
    {
        var result = new CurveLoop();
        foreach (var curve in loop.Where(curve => curve.ApproximateLength > 0))
            result.Append(curve);
        return result;
    }

    private static bool NonEmptyLoopFilter(CurveLoop loop)
    {
        return loop.Any();
    }
}

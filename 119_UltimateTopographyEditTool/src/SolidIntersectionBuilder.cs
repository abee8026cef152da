/*
 * Intersects the regions described by two curve sets. Each set is ordered into closed loops and
 * extruded 1 unit along +Z, the two solids are intersected, and the edges of the result's planar
 * faces are returned as curves.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Tools;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SolidIntersectionBuilder : ICurveJoiner
{
    public SolidIntersectionBuilder()
    {
    }

    public IList<Curve> JoinCurves(Document doc, IList<Curve> geo1, IList<Curve> geo2)
    {
        var solid1 = CreateSolidFromCurves(geo1);
        var solid2 = CreateSolidFromCurves(geo2);
        var intersection = IntersectSolids(solid1, solid2);
        return ConvertSolidToCurves(intersection);
    }

    private IList<Curve> ConvertSolidToCurves(Solid yahaha) =>
        yahaha.Faces.OfType<PlanarFace>().Where(face => face != null).SelectMany(ConvertFaceToCurvess).ToList();

    private IList<Curve> ConvertFaceToCurvess(PlanarFace face) =>
        face.GetEdgesAsCurveLoops().SelectMany(loop => loop).ToList();

    private Solid IntersectSolids(Solid solid1, Solid solid2) =>
        BooleanOperationsUtils.ExecuteBooleanOperation(solid1, solid2, BooleanOperationsType.Intersect);

    /// <summary>
    /// Each curve list produced by OrderCurves2 is turned into a loop, and failed or open loops are
    /// dropped before extrusion.
    /// </summary>
    private Solid CreateSolidFromCurves(IList<Curve> curves) =>
        CreateSolidFromCurveLoops( GeomUtils.OrderCurves2(curves).Select(LoopCreator).ToList().Where(IsCorrectLoop).ToList());

    private bool IsCorrectLoop(CurveLoop loop)
    {
        if (loop is null)
            return false;
        return !loop.IsOpen(); 
    }

    private Solid CreateSolidFromCurveLoops(IList<CurveLoop> loops) =>
        GeometryCreationUtilities.CreateExtrusionGeometry(loops, XYZ.BasisZ, 1);
    
    private CurveLoop LoopCreator(IList<Curve> loop)
    {
        try
        {
            return CurveLoop.Create(loop);
        }
        catch
        {
            return null;
        }
    }
}

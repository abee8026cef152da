/*
 * Finds the planar overlap of two closed curve outlines. Each curve set is grouped into loops and
 * extruded one unit up along Z into a solid. The two solids are intersected, and the edges of the
 * result's downward-facing planar faces are returned as the shared outline.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CurveLoopsUniterNS;

internal class CurveLoopsUniter : ICurveLoopsUniter
{
    public IList<Curve> Unite(Document doc, IList<Curve> firstSet, IList<Curve> secondSet)
    {
        var firstSolid = CreateSolidFromCurves(firstSet);
        var secondSolid = CreateSolidFromCurves(secondSet);
        var intersected = Intersect(firstSolid,secondSolid);
        // If the input loops lie in a horizontal plane, the bottom faces sit in that same plane,
        // so their edges give the overlap at the original height.
        return GetBottomCurves(intersected);
    }

    private IList<Curve> GetBottomCurves(Solid solid)
    {
        return solid.Faces
                    .OfType<PlanarFace>()
                    .Where(x=>x.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ.Negate()))
                    .SelectMany(GetCurvesFromFace)
                    .ToList();
    }

    private IList<Curve> GetCurvesFromFace(PlanarFace face)
    {
        var loops = face.GetEdgesAsCurveLoops();
        // All loops of a face, both the outer loop and any holes, are merged into one flat list,
        // so loop boundaries are not kept in the result.
        return loops.SelectMany(s => s.ToList()).ToList();
    }

    private Solid Intersect(Solid firstSolid, Solid secondSolid) 
        => BooleanOperationsUtils.ExecuteBooleanOperation(firstSolid, secondSolid, BooleanOperationsType.Intersect);

    private Solid CreateSolidFromCurves(IList<Curve> firstSet)
    {
        var loops = CollectCurveLoops(firstSet);
        var solid = CreateSolid(loops);
        return solid;
    }

    private Solid CreateSolid(IList<CurveLoop> loops) 
        => GeometryCreationUtilities.CreateExtrusionGeometry(loops, XYZ.BasisZ, 1);

    private IList<CurveLoop> CollectCurveLoops(IList<Curve> firstSet) 
        => GeomUtils.OrderCurves2(firstSet)
                    .Select(TryToCreateCurveLoop)
                    .Where(IsValid)
                    .ToList();

    private bool IsValid(CurveLoop arg) 
        => arg != null && !arg.IsOpen();

    private CurveLoop TryToCreateCurveLoop(IList<Curve> curves)
    {
        // CurveLoop.Create throws on curves that do not join end to end. Such groups become null
        // here and are then removed by IsValid, along with open loops.
        try
        {
            return CurveLoop.Create(curves);
        }
        catch
        {
            return null;
        }
    }
}

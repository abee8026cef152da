/*
 * Turns two sets of curves into closed profiles, extrudes each into a solid and returns the
 * outline of the region the two solids share. The curves are grouped by OrderCurves2, and each
 * group becomes a CurveLoop. Groups that fail or stay open are dropped, and the remaining loops
 * are extruded 1000 units up the Z axis. The two solids are intersected, and the edges of the
 * downward-facing planar faces of the result are returned as one flat list of curves.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CurveLoopsUniterNS
{
    internal class CurveLoopsUniter : ICurveLoopsUniter
    {
        public IList<Curve> Unite(Document doc, IList<Curve> firstSet, IList<Curve> secondSet)
        {
            Solid firstSolid = CreateSolidFromCurves(firstSet);
            Solid secondSolid = CreateSolidFromCurves(secondSet);

            Solid intersectedSolid = Intersect(firstSolid, secondSolid);
            return GetBottomCurves(intersectedSolid);
        }

        private IList<Curve> GetBottomCurves(Solid solid)
        {
            // Only faces whose normal points straight down are kept. For horizontal profiles
            // extruded upward, these faces lie in the plane of the source curves, so the returned
            // outline stays at their elevation.
            return solid.Faces.OfType<PlanarFace>()
                .Where(x => x.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ.Negate()))
                .SelectMany(GetCurvesFromFace)
                .ToList();
        }

        private IList<Curve> GetCurvesFromFace(PlanarFace face)
        {
            IList<CurveLoop> curveLoops = face.GetEdgesAsCurveLoops();
            return curveLoops.SelectMany(s => s.ToList()).ToList();
        }

        private Solid Intersect(Solid firstSolid, Solid secondSolid)
        {
            return BooleanOperationsUtils.ExecuteBooleanOperation(firstSolid, secondSolid, BooleanOperationsType.Intersect);
        }

        private Solid CreateSolidFromCurves(IList<Curve> firstSet)
        {
            var curveLoops = CollectCurveLoops(firstSet);
            return CreateSolid(curveLoops);
        }

        private Solid CreateSolid(IList<CurveLoop> loops)
        {
            XYZ xyz = XYZ.BasisZ;
            return GeometryCreationUtilities.CreateExtrusionGeometry(loops, xyz, 1000);
        }

        private IList<CurveLoop> CollectCurveLoops(IList<Curve> firstSet)
        {
            return firstSet
                .OrderCurves2()
                .Select(TryToCreateCurveLoop)
                .Where(IsValid)
                .ToList();
        }

        private bool IsValid(CurveLoop arg)
        {
            if (arg != null)
                return arg.IsOpen() == false;

            return false;
        }

        private CurveLoop TryToCreateCurveLoop(IList<Curve> curves)
        {
            try
            {
                // CurveLoop.Create throws when the curves do not form a contiguous chain.
                // Returning null lets IsValid drop that one group instead of aborting the whole
                // operation.
                return CurveLoop.Create(curves);
            }
            catch
            {
                return null;
            }
        }
    }
}

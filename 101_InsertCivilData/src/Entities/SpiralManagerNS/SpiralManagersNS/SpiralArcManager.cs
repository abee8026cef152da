/*
 * Builds a spiral-then-arc transition between two lines. GetFillet rebases the lines, maps them
 * through a transform from the base class, and does all of its geometry in that transformed frame.
 * It gets a spiral for the entry line, starts an arc of the requested radius at the spiral's end,
 * and ends the arc where its tangent runs along the exit line. Spiral and arc are then shifted
 * together so the arc end lands on the exit line. Each resulting JSON curve receives the inverse
 * transform to carry it back to the original frame.
 */
using Autodesk.Revit.DB;
using ShapeByTopography.Entitites.CurveIntersectorNS; // the civil tool's CurveIntersector is 124's (the same IntersectEnv)
using InsertCivilData.Entities.MultiCurveNS;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using InsertCivilData.TransitionCreationFactoryNS;
using System;
using System.Linq;
using Autodesk.Revit.DB;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using InsertCivilData.TransitionCreationFactoryNS;

namespace InsertCivilData.Entities.SpiralManagerNS.SpiralManagersNS
{
    internal class SpiralArcManager : BaseSpiralManager, ITransitionManager
    {
        public SpiralArcManager()
        {


        }

        public TransitionCreationResult GetFillet(JSONLine lineIn, JSONLine lineOut, TransitionCreationOptions options)
        {
            var (planeInLine, planeOutLine) = RebaseLines(lineIn.GetCurve() as Line, lineOut.GetCurve() as Line);

            if (planeInLine == null || planeOutLine == null)
                return TransitionCreationResult.CreateInvalid(RevitAlignmentCreator.MultiLanguageServices.Res.Str.r_000000);

            var trans = CreateTransform(planeInLine, planeOutLine);

            var line1 = planeInLine.CreateTransformed(trans) as Line;
            var line2 = planeOutLine.CreateTransformed(trans) as Line;

            (Curve outSpiral, var spiralCenter2) = GetSpiral(line1, line2, options.SpiralType, options.SpiralLengthIn, options.Radius);

            // The arc begins exactly at the spiral's far end, so the two pieces join without a gap
            // before they are moved.
            var arc = CreateArcForSpiralArc(outSpiral, line2, spiralCenter2, options.Radius);
            // One translation is applied to spiral and arc alike, which keeps their joint intact;
            // a null entry curve means no intersection was found.
            var result = AlignSpiralArc(line2, outSpiral, arc);
            if (result.planeIn == null)
            {
                return TransitionCreationResult.CreateInvalid();
            }

            // A start point with negative X in the transformed frame is rejected with its own
            // message.
            if (result.planeIn.GetEndPoint(0).X < 0)
            {
                return TransitionCreationResult.CreateInvalid(RevitAlignmentCreator.MultiLanguageServices.Res.Str.r_00009D);
            }

            var spiralIn = new SpiralCurve(result.planeIn, options.SpiralType, null, options.Radius, options.SpiralLengthIn);

            JSONCurve[] jSONCurves = [new JSONSpiral(spiralIn), new JSONCircle(result.spiralOut as Arc)];


            foreach (var jSONCurve in jSONCurves)
            {
                // Undo the working transform so the output sits in the same frame as lineIn and
                // lineOut.
                jSONCurve.SetTransform(trans.Inverse);
            }

            return new TransitionCreationResult(jSONCurves);
        }

        private Arc CreateArcForSpiralArc(Curve inSpiral, Line lineOut, XYZ center, double radius)
        {
            // This full circle around the spiral's center is used only for projection and tangent
            // lookups; the returned arc is built from three points.
            var fullArc = Arc.Create(center, radius, 0, Math.PI * 2, XYZ.BasisX, XYZ.BasisY);

            var sp = inSpiral.GetEndPoint(1);

            var arcEndPoint = GetPointOnArcByTangent(fullArc, lineOut.Direction.Normalize());
            var midPoint = GetMidPoint(fullArc, sp, arcEndPoint);

            return Arc.Create(sp, arcEndPoint, midPoint);
        }

        XYZ GetMidPoint(Arc fullArc, XYZ startPoint, XYZ endPoint)
        {
            var sp1 = fullArc.Project(startPoint).Parameter;
            var sp2 = fullArc.Project(endPoint).Parameter;
            // Forces travel counterclockwise from start to end. Example: start parameter 5.5 and
            // end 0.5 become 5.5 and 6.783, so the midpoint is taken at 6.14, between them on the
            // way through zero rather than on the opposite side of the circle.
            if (sp2 < sp1)
                sp2 += Math.PI * 2;
            var targetParam = 0.5 * (sp1 + sp2);
            var midPoint = fullArc.Evaluate(targetParam, false);

            return midPoint;
        }

        /// <summary>
        /// Finds the circle point whose tangent is parallel to tangentDirection: crossing with Z
        /// turns the direction clockwise by a right angle. For direction (1,0,0) the radial vector
        /// is (0,-1,0), so the point lies straight below the center, where counterclockwise travel
        /// heads along +X.
        /// </summary>
        XYZ GetPointOnArcByTangent(Arc arc, XYZ tangentDirection)
        {
            // 1. Векторный перпендикуляр к направлению касания
            var radialVector = tangentDirection.CrossProduct(XYZ.BasisZ).Normalize();
            // 2. Точка на окружности
            var resultPoint = arc.Center + radialVector * arc.Radius;

            return resultPoint;
        }


        private (Curve planeIn, Curve spiralOut) AlignSpiralArc(Line planeOutLine, Curve inSpiral, Arc arc)
        {
            // A horizontal unbound line through the arc's end is intersected with the exit line,
            // so the shift moves the pieces only along X.
            var intersections = global::ShapeByTopography.Entitites.CurveIntersectorNS.CurveIntersector.IntersectEnv(Line.CreateUnbound(arc.GetEndPoint(1), XYZ.BasisX), planeOutLine);

            var intersection = intersections.FirstOrDefault();

            if (intersection is null)
                return default;

            var translation = Transform.CreateTranslation(
                intersection - arc.GetEndPoint(1));

            return (inSpiral.CreateTransformed(translation), arc.CreateTransformed(translation));
        }
    }
}

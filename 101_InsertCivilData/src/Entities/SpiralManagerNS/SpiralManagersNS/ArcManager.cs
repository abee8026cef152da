/*
 * Builds a circular fillet of the requested radius between two JSON lines. The lines are rebased
 * and moved into a working frame by a transform, and the arc is built there. The arc is returned
 * as a JSONCircle carrying the inverse transform so it maps back to the original position. A
 * failed rebase, a missing intersection or a tangent point off its segment gives an invalid
 * result.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ShapeByTopography.Entitites.CurveIntersectorNS; // the civil tool's CurveIntersector is 124's (the same IntersectEnv)
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using InsertCivilData.TransitionCreationFactoryNS;

namespace InsertCivilData.Entities.SpiralManagerNS.SpiralManagersNS
{
    internal class ArcManager : BaseSpiralManager, ITransitionManager
    {
        public ArcManager() : base()
        {
        }


        public TransitionCreationResult GetFillet
            (JSONLine lineIn, JSONLine lineOut, TransitionCreationOptions options)
        {
            var linesIn = (lineIn.GetCurve() as Line, lineOut.GetCurve() as Line);
            var (lineInBased, lineOutBased) = RebaseLines(linesIn.Item1, linesIn.Item2);
            if (lineInBased == null || lineOutBased == null) return TransitionCreationResult.CreateInvalid();
            var transform = CreateTransform(lineInBased, lineOutBased);
            // The arc is built in the transformed frame; SetTransform with the inverse maps it
            // back.
            var curveIn = lineInBased.CreateTransformed(transform) as Line;
            var curveOut = lineOutBased.CreateTransformed(transform) as Line;
            var curve = CreateFillet(curveIn, curveOut, options.Radius);
            if (curve == null) return TransitionCreationResult.CreateInvalid();

            var arc = new JSONCircle(curve as Arc);

            var curves = new List<JSONCurve>();
            curves.Add(arc);

            foreach (var jCurve in curves)
            {
                jCurve.SetTransform(transform.Inverse);
            }

            return new TransitionCreationResult(curves);
        }


        private Curve CreateFillet(Line firstLine, Line secondLine, double radius)
        {
            const double tolerance = 1e-05;
            // 1 mm in feet
            const double minSegmentLength = 0.0032808398950131233;

            // Unbound copies so the corner is found even when the segments do not reach each
            // other.
            var firstUnboundLine = Line.CreateUnbound(firstLine.GetEndPoint(0), firstLine.Direction);
            var secondUnboundLine = Line.CreateUnbound(secondLine.GetEndPoint(0), secondLine.Direction);
            // First find our intersection and the vectors we'll use to find the arc's center.
            var interPoint = global::ShapeByTopography.Entitites.CurveIntersectorNS.CurveIntersector.IntersectEnv(firstUnboundLine, secondUnboundLine).FirstOrDefault();
            if (interPoint == null) return null;

            // The endpoint farther from the corner fixes which way each line approaches it.
            var firstFarPoint = new[] { firstLine.GetEndPoint(0), firstLine.GetEndPoint(1) }
                .OrderBy(x => x.DistanceTo(interPoint)).LastOrDefault();
            var firstUnitVector = (interPoint - firstFarPoint).Normalize();
            var secondFarPoint = new[] { secondLine.GetEndPoint(0), secondLine.GetEndPoint(1) }
                .OrderBy(x => x.DistanceTo(interPoint)).LastOrDefault();
            var secondUnitVector = (interPoint - secondFarPoint).Normalize();

            // This equals the interior angle at the corner, between the rays from the corner to
            // the far points.
            double angle = firstUnitVector.AngleTo(secondUnitVector);
            // Tangent length from the corner; for a right angle and radius 10, tan 45° = 1 gives
            // 10 back along each line.
            var dist = radius / System.Math.Tan(angle * 0.5);

            var p1 = interPoint + dist * firstUnitVector.Negate();
            // The tangent point must lie on the bounded segment within 1e-5, or the radius is too
            // large for this line.
            if (Line.CreateBound(firstFarPoint, interPoint).Project(p1).XYZPoint.DistanceTo(p1) > tolerance) return null;
            // A tangent point less than 1 mm from the far end leaves no usable straight piece, so
            // the fillet is refused.
            if (firstFarPoint.DistanceTo(p1) < minSegmentLength) return null;
            var secondBoundLine = Line.CreateBound(secondFarPoint, interPoint);
            var p2 = interPoint + dist * secondUnitVector.Negate();
            if (secondBoundLine.Project(p2).XYZPoint.DistanceTo(p2) > tolerance) return null;
            if (secondFarPoint.DistanceTo(p2) < minSegmentLength) return null;
            // Normal of the plane of both lines; each tangent crossed with it gives a
            // perpendicular to that line within the plane.
            var normalNormalizedVector =
                firstLine.Direction .CrossProduct(secondLine.Direction).Normalize();
            var firstNormalVector = normalNormalizedVector.CrossProduct(firstLine.Direction);
            var firstNormalLine = Line.CreateUnbound(p1, firstNormalVector);
            var secondNormalVector = normalNormalizedVector.CrossProduct(secondLine.Direction).Normalize();
            var secondNormalLine = Line.CreateUnbound(p2, secondNormalVector);

            // The perpendiculars through the two tangent points meet at the arc's center.
            var radialPoint = global::ShapeByTopography.Entitites.CurveIntersectorNS.CurveIntersector.IntersectEnv(firstNormalLine, secondNormalLine).FirstOrDefault();
            if (radialPoint == null) return null;

            // The arc point nearest the corner, a distance of radius from the center toward the
            // corner, serves as the third point of the three-point arc.
            var midPoint =
                radialPoint + ((interPoint - radialPoint).Normalize()) * radius; // normalized vector multiply radius

            return Arc.Create(p1, p2, midPoint);
        }
    }
}

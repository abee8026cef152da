/*
 * Builds a circular fillet arc between two lines for the transition factory. GetFillet rebases the
 * lines through base-class helpers and moves them into a frame from CreateTransform. There it fits
 * an arc of the requested radius tangent to both lines, then returns the arc as a JSONCircle
 * carrying the inverse transform. CreateFillet finds the corner, measures the tangent distance
 * from it, rejects tangent points that fall off a line or lie too near its far end, and builds the
 * arc through both tangent points and a midpoint.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using InsertCivilData.TransitionCreationFactoryNS;

namespace InsertCivilData.Entities.SpiralManagerNS.SpiralManagersNS;

#endregion

internal class ArcManager : BaseSpiralManager, ITransitionManager
{
    public ArcManager()
    {
    }

    public TransitionCreationResult GetFillet(
        JSONLine lineIn,
        JSONLine lineOut,
        TransitionCreationOptions options)
    {
        var (firstLine, secondLine) = RebaseLines(
            lineIn.GetCurve() as Line,
            lineOut.GetCurve() as Line);

        if (firstLine is null || secondLine is null)
        {
            // If either rebased line is null, the result is invalid and carries
            // Constants.MatchAsc.
            return TransitionCreationResult.CreateInvalid(Constants.MatchAsc);
        }

        var transform = CreateTransform(firstLine, secondLine);

        var transformedFirst = firstLine.CreateTransformed(transform) as Line;
        var transformedSecond = secondLine.CreateTransformed(transform) as Line;

        var fillet = CreateFillet(transformedFirst, transformedSecond, options.Radius);

        // A null fillet, from parallel lines or a radius too large for the segments, gives an
        // invalid result without a message.
        if (fillet is null)
        {
            return TransitionCreationResult.CreateInvalid();
        }

        JSONCircle circle = new(fillet as Arc);

        var result = new List<JSONCurve>() { circle };

        foreach (JSONCurve resultItem in result)
        {
            // The arc was built in the transformed frame, so the inverse transform is attached to
            // each curve.
            resultItem.SetTransform(transform.Inverse);
        }

        return new TransitionCreationResult(result);
    }

    private Curve CreateFillet(
        Line firstLine,
        Line secondLine,
        double R)
    {
        Line lineOneUnbound = Line.CreateUnbound(firstLine.GetEndPoint(0), firstLine.Direction);
        Line lineTwoUnbound = Line.CreateUnbound(secondLine.GetEndPoint(0), secondLine.Direction);

        var setCompResult = lineOneUnbound.Intersect(
            lineTwoUnbound,
            out IntersectionResultArray intersectionArray);

        // Parallel or coinciding lines have no single crossing point, so no fillet is built.
        if (!setCompResult.Equals(SetComparisonResult.Overlap))
        {
            return null;
        }

        XYZ interPoint = intersectionArray.get_Item(0).XYZPoint;

        // The endpoint farther from the corner is taken as the line's outer end, so the vectors
        // point from each outer end toward the corner.
        var oldPointFirst = new[] { firstLine.GetEndPoint(0), firstLine.GetEndPoint(1) }
            .OrderBy(x => x.DistanceTo(interPoint))
            .LastOrDefault();

        XYZ vecFirst = (interPoint - oldPointFirst).Normalize();

        var oldPointSecond = new[] { secondLine.GetEndPoint(0), secondLine.GetEndPoint(1) }
            .OrderBy(x => x.DistanceTo(interPoint))
            .LastOrDefault();

        XYZ vecSecond = (interPoint - oldPointSecond).Normalize();

        double angleBetween = vecFirst.AngleTo(vecSecond);

        // Tangent length from the corner. For lines meeting at 90° the angle is π/2, tan(π/4) = 1,
        // and dist equals R; for 60° it is R/tan 30°, about 1.732R.
        double dist = R / System.Math.Tan(angleBetween * 0.5);

        var pOne = interPoint + (dist * vecFirst.Negate());

        var lineOneBind = Line.CreateBound(oldPointFirst, interPoint);

        var res1 = lineOneBind.Project(pOne);

        // If the projection moves the point, it lies past the outer end of the segment.
        if (res1.XYZPoint.DistanceTo(pOne) > 1e-5)
        {
            return null;
        }

        // Tangent points closer than 0.0032808398950131233 to the outer end are also rejected.
        if (oldPointFirst.DistanceTo(pOne) < 0.0032808398950131233)
        {
            return null;
        }

        var lineTwoBind = Line.CreateBound(oldPointSecond, interPoint);

        var pTwo = interPoint + (dist * vecSecond.Negate());

        var res2 = lineTwoBind.Project(pTwo);

        if (res2.XYZPoint.DistanceTo(pTwo) > 1e-5)
        {
            return null;
        }

        if (oldPointSecond.DistanceTo(pTwo) < 0.0032808398950131233)
        {
            return null;
        }

        // Normal of the plane of the lines. Crossing it with each direction gives the in-plane
        // perpendicular at each tangent point, and those perpendiculars meet at the arc centre.
        XYZ normal = firstLine.Direction.CrossProduct(secondLine.Direction).Normalize();

        var vecPFirst = normal.CrossProduct(firstLine.Direction);
        Line lineOneUnboundP = Line.CreateUnbound(pOne, vecPFirst);

        var vecPSecon = normal.CrossProduct(secondLine.Direction).Normalize();
        Line lineTwoUnboundP = Line.CreateUnbound(pTwo, vecPSecon);

        var setCompResultP = lineOneUnboundP
            .Intersect(
                lineTwoUnboundP,
                out IntersectionResultArray intersectionArrayP);

        if (!setCompResultP.Equals(SetComparisonResult.Overlap))
        {
            return null;
        }

        var interPointCenter = intersectionArrayP.get_Item(0).XYZPoint;

        // The third point lies R from the centre toward the corner, so the three-point Arc.Create
        // bulges toward the corner between pOne and pTwo.
        var midPointArk = interPointCenter + ((interPoint - interPointCenter).Normalize() * R);

        return Arc.Create(pOne, pTwo, midPointArk);
    }
}

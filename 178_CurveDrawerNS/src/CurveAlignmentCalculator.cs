/*
 * Computes a transform that carries the second of two curves onto the first, for line pairs and
 * arc pairs. GetTMatr picks the case from the runtime types of both curves, and
 * GetTransformedCurve applies the result to the second curve. Lines already on one line get no
 * transform, parallel lines get a translation, and crossing lines get a rotation about the Z axis
 * at their intersection. Arcs are moved center to center and scaled by the ratio of their radii.
 */
using Autodesk.Revit.DB;
using System;
using System.Linq;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

sealed class CurveAlignmentCalculator : AlignTransformCalculator
{
    public CurveAlignmentCalculator() { }
    
    public Transform GetTMatr(Document doc, Curve c1, Curve c2)
    {
        var tuple = (c1, c2);
        // Mixed pairs, such as a line with an arc, and any other curve types fall to the default
        // case and give null.
        switch (tuple)
        {
            case (Line l1, Line l2):
                return GetMatrLine(l1, l2);
            case (Arc a1, Arc a2):
                return GetMatrArc(a1, a2);
            default:
                return null;
        }
    }

    public Curve GetTransformedCurve(Document doc, Curve c1, Curve c2)
    {
        var matr = GetTMatr(doc, c1, c2);
        // A null from GetTMatr is passed on, so callers get null whenever no transform is found.
        return matr is null ? null : c2.CreateTransformed(matr);
    }

    Transform GetMatrLine(Line l1, Line l2)
    {
        bool isCurveOnTheSameLine = IsCurveOnTheSameLine(l1, l2);

        return isCurveOnTheSameLine ? null : EndPointIsOnTheMainLine(l1, l2) ? GetMatrLineByMainLine(l1, l2) : GetMatrLineByRotationThenRotationAndMove(l1, l2);

    }
    Transform GetMatrLineByMainLine(Line l1, Line l2)
    {
        var lineBig1 = Line.CreateUnbound(l1.Origin, l1.Direction);

        var result = lineBig1.Project(l2.GetEndPoint(0)).XYZPoint;

        // The offset is the full distance from l2's start to its projection on l1's line.
        var vector = result - l2.GetEndPoint(0);

        var tr0 = Transform.CreateTranslation(vector);

        return tr0;
    }

    Transform GetMatrLineByRotationThenRotationAndMove(Line l1, Line l2)
    {
        var lineBig1 = Line.CreateUnbound(l1.Origin, l1.Direction);
        var lineBig2 = Line.CreateUnbound(l2.Origin, l2.Direction);

        //intersection of 2 lines
        var rotationCenter = CurveIntersector
            .GetIntersections(lineBig1, lineBig2)
            .FirstOrDefault();

        if (rotationCenter is null) return null;

        var vector1 = l1.Direction;
        var vector2 = l2.Direction;

        var angle1 = vector1.AngleTo(vector2);

        // Angles above 90 degrees are folded back by flipping l1's direction. With 150 degrees
        // between the lines, the rotation is 30 degrees instead.
        bool needChangeAngle = angle1 > Math.PI / 2;

        if (needChangeAngle)
        {
            angle1 = Math.PI - angle1;
            vector1 = vector1.Negate();
        }

        // The sign of the Z part of l2 × l1 sets the turn direction about BasisZ, so the rotation
        // turns l2 toward l1. A zero Z part gives a zero angle.
        var sign = Math.Sign(vector2.CrossProduct(vector1).Z);
        var angle2 = angle1 * sign;

        var t = Transform
            .CreateRotationAtPoint(XYZ.BasisZ, angle2, rotationCenter);

        return t;
    }
    bool IsCurveOnTheSameLine(Line l1, Line l2)
    {
        // Parallel directions with l2's start on l1's unbounded line mean the lines are collinear.
        bool result = Math.Abs(Math.Abs(l1.Direction.DotProduct(l2.Direction)) - 1) < 1e-05
            && Line.CreateUnbound(l1.Origin, l1.Direction).Distance(l2.GetEndPoint(0)) < 1e-05;

        return result;
    }
    bool EndPointIsOnTheMainLine(Line l1, Line l2)
    {
        // Only direction is tested here. GetMatrLine has already ruled out collinear lines, so a
        // true result means parallel but offset lines.
        bool result = l1.Direction.Normalize().IsAlmostEqualTo(l2.Direction.Normalize())
                || l1.Direction.Normalize().IsAlmostEqualTo(l2.Direction.Negate().Normalize());

        return result;
    }

    Transform GetMatrArc(Arc a1, Arc a2)
    {
        var center1 = a1.Center;
        var center2 = a2.Center;

        var tr1 = Transform.CreateTranslation(center1 - center2);

        var tr0 = Transform.Identity;

        var koef = a1.Radius / a2.Radius;

        var koe = tr0.ScaleBasis(koef);

        var tr2 = Transform.CreateTranslation((1 - koef) * center1);

        // Applied right to left: tr1 puts a2's center on center1, the basis scale multiplies about
        // the origin, and tr2 shifts back so the scaling is about center1. With center1 at
        // (10,0,0) and a ratio of 2, center1 stays at (10,0,0), and a point 1 away from it ends up
        // 2 away.
        var result = tr2 * (koe * tr1);

        return result;
    }
}

/*
 * Draws an angle dimension as curve graphics. It builds an arc of fixed on-screen radius between
 * two picked directions around a stored centre, the two radius lines, a half-cross marker at each
 * arc end, and a rotated label with the formatted angle. BuildDimensionGeometry and UpdateTextInfo
 * both rebuild the same curve list through GetXYZ, so the label follows the drawn arc. GetAngle
 * gives the rotation for both markers and text.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using HelixToolkit.Wpf.SharpDX;
using RevitWPFConnector.Common;
using RevitWPFConnector.Common.Extensions;
using SharpDX;
using System;
using System.Collections.Generic;
using System.Linq;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class ArcDrawer : CurveDimensionGraphic
{

    /// <summary>
    /// Centre of the angle in model coordinates. GetXYZ and UpdateTextInfo map it with GetPoints
    /// and the view transform, while GetAngleText measures directly from it.
    /// </summary>
    private XYZ origin;

    public ArcDrawer(XYZ origin, nint handle) : base(handle, InternalUnitType.Angle)
    {
        this.origin = origin;
    }
    public void SetCenter(XYZ origin)
    {
        this.origin = origin;
    }

    protected override void BuildDimensionGeometry(XYZ matrixedPoint1, XYZ matrixedPoint2, double scale, Transform transform)
    {

        var geometries = GetXYZ(matrixedPoint1, matrixedPoint2, scale, transform);
        CurveModel.Geometry = GeometryBuilder.BuildGeometry(geometries, GeometryKind.Default, 1);
    }

    private IList<Curve> GetXYZ(XYZ matrixedPoint1, XYZ matrixedPoint2, double scale, Transform transform)
    {
        try
        {
            var matrixedPoint = GetPoints(transform, origin);
            // The radius grows with the view scale, so the arc keeps a constant on-screen size.
            // Both picked points are projected onto this circle, so their own distances from the
            // centre do not matter.
            var e = 100 * scale;
            var point1 = matrixedPoint + (matrixedPoint1 - matrixedPoint).Normalize() * e;
            var point2 = matrixedPoint + (matrixedPoint2 - matrixedPoint).Normalize() * e;



            // The third point for Arc.Create is the chord midpoint pushed back out to the radius,
            // which puts it on the shorter arc between the two ends.
            var medium = 0.5 * (point1 + point2);
            var mediumMatrix = matrixedPoint + (medium - matrixedPoint).Normalize() * e;

            var arc = Arc.Create(point1, point2, mediumMatrix);

            var line1 = Line.CreateBound(matrixedPoint, point1);
            var line2 = Line.CreateBound(matrixedPoint, point2);


            Transform StartOrigin = new Transform(transform)
            {
                Origin = point1,
            };
            // The marker is built at the zero point and moved to point1 by a copy of the view
            // transform with a new origin, so it lies in the view plane. It is then turned about
            // the view normal by GetAngle at that end.
            var listQ1 = new CurveMarkerFactory().CreateMarker(XYZ.Zero, CrossAxes.HalfCross, scale).Select(x => x.CreateTransformed(StartOrigin)).ToList();
            var angle1 = GetAngle(point1, matrixedPoint, transform);

            Transform StartRotation = Transform.CreateRotationAtPoint(transform.BasisZ, angle1, point1);
            var listq1 = listQ1.Select(x => x.CreateTransformed(StartRotation)).ToList();

            Transform EndOrigin = new Transform(transform)
            {
                Origin = point2,
            };
            var listQ2 = new CurveMarkerFactory().CreateMarker(XYZ.Zero, CrossAxes.HalfCross, scale).Select(x => x.CreateTransformed(EndOrigin)).ToList();
            var angle2 = GetAngle(point2, matrixedPoint, transform);

            Transform EndRotation = Transform.CreateRotationAtPoint(transform.BasisZ, angle2, point2);
            var listq2 = listQ2.Select(x => x.CreateTransformed(EndRotation)).ToList();


            var result = new List<Curve>() { arc, line1, line2, }
            .Concat(listq1)
            .Concat(listq2)
            .ToList();

            return result;
        }
        catch
        {

            // Any exception while building gives an empty list, so nothing is drawn and
            // UpdateTextInfo returns without touching the label.
            return new List<Curve>();
        }

    }

    protected override string GetAngleText(XYZ point1, XYZ point2)
    {
        // AngleTo gives an unsigned angle in radians from 0 to π, so a right-angle opening yields
        // π/2 before UnitFormatter turns it into text.
        var dir1 = (point1 - origin).Normalize();
        var dir2 = (point2 - origin).Normalize();
        var angle = dir1.AngleTo(dir2);

        var value = UnitFormatter.Convert(angle, InternalUnitType.Angle);

        return value;
    }

    protected override void UpdateTextInfo(XYZ point1, XYZ point2, double scale, Transform transform, string value)
    {

        var geometries = GetXYZ(point1, point2, scale, transform);
        var arc = geometries.OfType<Arc>().FirstOrDefault();
        if (arc == null)
            return;
        var matrixedPoint = GetPoints(transform, origin);

        // The mid parameter gives the point halfway along the arc, and dir is the bisector from
        // the mapped centre.
        var e = 0.5 * (arc.GetEndParameter(0) + arc.GetEndParameter(1));
        var vector = arc.Evaluate(e, false);
        var dir = (vector - matrixedPoint).Normalize();

        var extension = (100 + RowOffset) * scale;
        var toPoint = matrixedPoint + dir * extension;

        var rotation = GetAngle(vector, matrixedPoint, transform);
        // Keeps the text upright. A rotation of 2.0 becomes 2.0 − π ≈ −1.14, and the anchor moves
        // 20 scaled units back toward the centre.
        if (System.Math.Abs(rotation) > Math.PI / 2 && System.Math.Abs(rotation) < Math.PI)
        {
            rotation -= Math.PI;
            toPoint -= 20 * dir * scale;
        }
        Invoke(toPoint);
        TextLabel.TextInfo = new HelixToolkit.Wpf.SharpDX.TextInfo(value, toPoint.ToVector3())
        {
            Angle = (float)rotation,
        };
    }



    /// <summary>
    /// Returns the signed angle between the view X axis and the perpendicular to the
    /// centre-to-point direction within the view plane. The sign comes from the view normal
    /// component of their cross product.
    /// </summary>
    double GetAngle(XYZ vectorOriginToPoint1, XYZ matrixedPoint, Transform matrix)
    {
        // Example: a direction along the view Y axis crossed with the normal gives X, so the
        // result is 0. A direction along X gives −Y, at π/2 to X, and X × (−Y) points against the
        // normal, so the result is −π/2.
        var dirOriginToPoint1 = (vectorOriginToPoint1 - matrixedPoint).Normalize();

        var dirOriginToPoint1Cross = dirOriginToPoint1.CrossProduct(matrix.BasisZ);
        var angleX = dirOriginToPoint1Cross.AngleTo(matrix.BasisX);

        int sign = System.Math.Sign(matrix.BasisX.CrossProduct(dirOriginToPoint1Cross).DotProduct(matrix.BasisZ));

        double result = angleX * sign;

        return result;
    }

}

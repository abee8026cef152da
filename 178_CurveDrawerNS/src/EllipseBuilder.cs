/*
 * Builds a full or half ellipse from two picked points and an optional third point, in the plane
 * whose normal is the transform's BasisZ. For Ellipse, the anchor is the center and the
 * anchor-to-moved distance is the first radius. For PartialEllipse, the center is the midpoint,
 * the radius is half that distance, and the curve runs from 0 to π. Any other type, or any
 * exception from the geometry calls, yields null.
 */
using Autodesk.Revit.DB;
using System;
using CurveDrawerNS.Misc;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class EllipseBuilder
{
    private readonly XYZ _anchorPoint;
    private readonly XYZ _movedPoint;
    private readonly XYZ _tangent;
    private readonly Transform _transform;
    private readonly EnvCurveType _curveDrawerType;

    public EllipseBuilder(XYZ anchorPoint, XYZ movedPoint, XYZ tangent, Transform transform, EnvCurveType curveDrawerType)
    {
        _anchorPoint = anchorPoint;
        _movedPoint = movedPoint;
        _tangent = tangent;
        _transform = transform;
        _curveDrawerType = curveDrawerType;
    }

    public Curve CreateCurve()
    {
        try
        {
            var centerPoint = GetCenterPoint();
            if (centerPoint is null) return null;

            var otherPlaneAxis = GetXVector();
            // The second axis is perpendicular to the first within the drawing plane; when a third
            // point is given, it is flipped to point toward that point's side of the center.
            var xVector = _transform.BasisZ.CrossProduct(otherPlaneAxis).Normalize();

            if (_tangent != null)
            {
                var vector = _tangent - centerPoint;
                var directionWithSign = xVector.DotProduct(vector);

                if (directionWithSign < 0)
                    xVector = xVector.Negate();
            }

            var xRadius = GetXRadius();
            var lengthMeasure = GetLengthMeasure(xRadius, xVector, centerPoint);
            // Example: anchor (0,0,0) and moved (4,0,0) as PartialEllipse give center (2,0,0) and
            // radius 2, and with no third point a second radius of 1.
            var angleEnd = _curveDrawerType.Equals(EnvCurveType.Ellipse) ? Math.PI * 2 : Math.PI;

            var ellipse = Autodesk.Revit.DB.Ellipse.CreateCurve(centerPoint, xRadius, lengthMeasure,
                otherPlaneAxis, xVector, 0, angleEnd);
            var reversed = ellipse.CreateReversed();
            return reversed;
        }
        catch
        {
            return null;
        }
    }

    private double GetLengthMeasure(double xRadius, XYZ xVector, XYZ centerPoint)
    {
        var lengthMeasure = _tangent == null
            ? xRadius * 0.5
            : GetLengthMeasure(xVector, centerPoint);

        return lengthMeasure;
    }

    private double GetXRadius()
    {
        var result = _curveDrawerType switch
        {
            EnvCurveType.Ellipse => _movedPoint.DistanceTo(_anchorPoint),
            EnvCurveType.PartialEllipse => _movedPoint.DistanceTo(_anchorPoint) * 0.5,
            _ => 0.0,
        };

        return result;
    }

    private XYZ GetXVector()
    {
        var result = (_movedPoint - _anchorPoint).Normalize();
        return result;
    }

    private XYZ GetCenterPoint()
    {
        var result = _curveDrawerType switch
        {
            EnvCurveType.Ellipse => _anchorPoint,
            EnvCurveType.PartialEllipse => (_movedPoint + _anchorPoint) * 0.5,
            _ => null,
        };

        return result;
    }

    /// <summary>
    /// The second radius is the absolute parameter of the third point's projection onto the unbound
    /// line through the center along the second axis, that is, its distance from the center along
    /// that axis.
    /// </summary>
    private double GetLengthMeasure(XYZ xVector, XYZ centerPoint)
    {
        var line = Line.CreateUnbound(centerPoint, xVector);
        var result = Math.Abs(line.Project(_tangent).Parameter);

        return result;
    }
}

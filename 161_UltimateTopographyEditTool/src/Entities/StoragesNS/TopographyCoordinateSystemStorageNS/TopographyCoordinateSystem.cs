/*
 * Holds a local coordinate frame for a topography surface, built from three indexed points, and
 * converts points and curves between model and local coordinates. The constructor derives
 * _transform, which maps into the system, and _inversedTransform, which maps back, so any change
 * to _transform must be followed by recomputing the inverse.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS;

namespace UltimateTopographyEditTool.Entities.StoragesNS.TopographyCoordinateSystemStorageNS;

internal class TopographyCoordinateSystem : ITopoElemCoordinateSystem
{
    private Transform _inversedTransform;
    private readonly Transform _transform;

    /// <summary>
    /// An instance built this way leaves both transforms null, so the transform methods and
    /// GetIndexes throw on it; check IsValid first.
    /// </summary>
    public TopographyCoordinateSystem()
    {
        IsValid = false;
    }

    public TopographyCoordinateSystem(PointWithIndex origin, PointWithIndex xAxis, PointWithIndex yAxis)
    {
        Origin = origin;
        XAxis = xAxis;
        YAxis = yAxis;
        _transform = CreateTransform();
        _inversedTransform = _transform.Inverse;
        IsValid = true;
    }

    private Transform CreateTransform()
    {
        XYZ up;
        var transform = Transform.Identity;
        // Z is X crossed with the direction to YAxis. With Origin (0,0), XAxis (1,0) and YAxis
        // (0,1), BasisZ is (0,0,1); with YAxis at (0,-1) instead, it is (0,0,-1).
        transform.BasisX = (XAxis.FlatPoint - Origin.FlatPoint).Normalize();
        up = (YAxis.FlatPoint - Origin.FlatPoint).Normalize();
        transform.BasisZ = transform.BasisX.CrossProduct(up).Normalize();
        transform.BasisY = transform.BasisZ.CrossProduct(transform.BasisX).Normalize();
        transform.Origin = Origin.Point;

        // Returning the inverse makes _transform map model points into this frame rather than out
        // of it.
        return transform.Inverse;
    }

    public PointWithIndex Origin { get; }
    public PointWithIndex XAxis { get; }
    public PointWithIndex YAxis { get; }
    public bool IsValid { get; }

    public XYZ TransformToSystem(XYZ point)
    {
        return _transform.OfPoint(point);
    }

    public XYZ TransformFromSystem(XYZ point)
    {
        return _inversedTransform.OfPoint(point);
    }

    public Curve TransformToSystem(Curve curve)
    {
        return curve.CreateTransformed(_transform);
    }

    public Curve TransformFromSystem(Curve curve)
    {
        return curve.CreateTransformed(_inversedTransform);
    }

    public void SetVerticalDirection(VerticalDirection verticalDirection)
    {
        if (verticalDirection.Equals(VerticalDirection.None))
            return;
        var direction = _transform.BasisZ.IsAlmostEqualTo(XYZ.BasisZ)
            ? VerticalDirection.Up
            : VerticalDirection.Down;
        if (direction.Equals(verticalDirection))
            return;

        // Setting BasisZ and negating Origin.Z together mirror the local Z only. With Origin.Z -10
        // and BasisZ up, a point at Z 15 maps to 5; after the flip it maps to 10 - 15 = -5.
        switch (verticalDirection)
        {
            case VerticalDirection.Up:
                _transform.BasisZ = XYZ.BasisZ;
                break;
            case VerticalDirection.Down:
            {
                _transform.BasisZ = XYZ.BasisZ.Negate();
                break;
            }
            default:
                return;
        }

        _transform.Origin = new XYZ(_transform.Origin.X, _transform.Origin.Y,
            -_transform.Origin.Z);
        // Recomputed so that TransformFromSystem stays the inverse of the changed _transform.
        _inversedTransform = _transform.Inverse;
    }

    public IList<int> GetIndexes()
    {
        var direction = _transform.BasisZ.IsAlmostEqualTo(XYZ.BasisZ)
            ? VerticalDirection.Up
            : VerticalDirection.Down;

        return new List<int>
        {
            Origin.Index,
            XAxis.Index,
            YAxis.Index,
            (int)direction
        };
    }

    public static TopographyCoordinateSystem GetInvalid()
    {
        return new TopographyCoordinateSystem();
    }
}

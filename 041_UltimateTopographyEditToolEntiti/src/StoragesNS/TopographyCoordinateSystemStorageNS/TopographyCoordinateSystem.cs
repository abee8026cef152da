/*
 * Builds a local coordinate frame from three indexed topography points and converts points and
 * curves into and out of that frame. The constructor computes the world-to-frame transform and its
 * inverse once. SetVerticalDirection may later flip the Z basis and rebuild the inverse, so the
 * two transforms stay paired. GetIndexes packs the three point indexes and the current up/down
 * state into the list that the storage class persists. An instance made without points has IsValid
 * false and no transforms.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS;

namespace UltimateTopographyEditTool.Entities.StoragesNS.TopographyCoordinateSystemStorageNS;

internal class TopographyCoordinateSystem : ITopoElemCoordinateSystem {
    //Система координат, в которой поверхность плоская в точке origin
    private readonly Transform _transform;
    /// <summary>
    /// Not readonly because SetVerticalDirection recomputes it after changing _transform.
    /// </summary>
    private Transform _inversedTransform;
    
    public PointWithIndex Origin { get; }
    public PointWithIndex XAxis { get; }
    public PointWithIndex YAxis { get; }
    public bool IsValid { get; }

    public TopographyCoordinateSystem() {
        IsValid = false;
    }
    
    public TopographyCoordinateSystem(
        PointWithIndex origin,
        PointWithIndex xAxis,
        PointWithIndex yAxis
    ) {
        Origin = origin;
        XAxis = xAxis;
        YAxis = yAxis;
        _transform = CreateTransform();
        _inversedTransform = _transform.Inverse;
        IsValid = true;
    }

    /// <summary>
    /// Builds an orthonormal frame at Origin.Point. BasisX points along the flat direction to
    /// XAxis, BasisZ is the cross product of that with the flat direction to YAxis, and BasisY is Z
    /// × X, so the frame stays right-handed even when the Y point is not at a right angle.
    /// Returning the inverse makes _transform map world points into this frame. Example: flat
    /// origin (0,0,0), X (2,0,0) and Y (1,3,0) give X=(1,0,0), Z=(0,0,1) and Y=(0,1,0).
    /// </summary>
    private Transform CreateTransform() {
        var result = Transform.Identity;
        result.Origin = Origin.Point;
        result.BasisX = (XAxis.FlatPoint - Origin.FlatPoint).Normalize();
        var ybasis = (YAxis.FlatPoint - Origin.FlatPoint).Normalize();
        result.BasisZ = result.BasisX.CrossProduct(ybasis).Normalize();
        result.BasisY = result.BasisZ.CrossProduct(result.BasisX).Normalize();
        return result.Inverse;
    }

    public XYZ TransformToSystem(XYZ point) {
        return _transform.OfPoint(point);
    }

    public XYZ TransformFromSystem(XYZ point)
    {
        return _inversedTransform.OfPoint(point);
    }

    public Curve TransformToSystem(Curve curve) {
        return curve.CreateTransformed(_transform);
    }

    public Curve TransformFromSystem(Curve curve) {
        return curve.CreateTransformed(_inversedTransform);
    }

    /// <summary>
    /// Переворачивает систему координат по Z в соответствии с верхом-низом точечного элемента
    /// </summary>
    public void SetVerticalDirection(VerticalDirection verticalDirection) {
        // Default leaves the transform unchanged.
        if (verticalDirection.Equals(VerticalDirection.Default)) return;
        // Z counts as up only when it is almost exactly world Z; any other direction counts as
        // down.
        var current = _transform.BasisZ.IsAlmostEqualTo(XYZ.BasisZ)
            ? VerticalDirection.Up
            : VerticalDirection.Down;
        if(current.Equals(verticalDirection)) return;
        switch (verticalDirection) {
            case VerticalDirection.Up:
                // Only BasisZ and the Z of Origin change; BasisX and BasisY are kept. The inverse
                // is rebuilt so TransformFromSystem remains the reverse of TransformToSystem.
                _transform.BasisZ = XYZ.BasisZ;
                _transform.Origin = new XYZ(_transform.Origin.X, _transform.Origin.Y, -_transform.Origin.Z);
                _inversedTransform = _transform.Inverse;
                break;
            case VerticalDirection.Down:
                _transform.BasisZ = XYZ.BasisZ.Negate();
                _transform.Origin = new XYZ(_transform.Origin.X, _transform.Origin.Y, -_transform.Origin.Z);
                _inversedTransform = _transform.Inverse;
                break;
        }
    }

    /// <summary>
    /// Возвращает информацию о точках (положение в topoov matrix), на которых построена система координат
    /// </summary>
    public IList<int> GetIndexes() {
        // The fourth entry is the enum's integer value. The storage class casts it back and passes
        // it to SetVerticalDirection when it reloads the system.
        var isUp = _transform.BasisZ.IsAlmostEqualTo(XYZ.BasisZ) ? VerticalDirection.Up : VerticalDirection.Down;
        return new List<int> {
            Origin.Index,
            XAxis.Index,
            YAxis.Index,
            (int)isUp
        };
    }

    /// <summary>
    /// The returned instance has IsValid false and null transforms, so its transform methods cannot
    /// be used.
    /// </summary>
    public static TopographyCoordinateSystem GetInvalid() => new();
}

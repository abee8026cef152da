/*
 * Maps points and curves between Revit model coordinates and a local frame built from three
 * sampled points. It keeps a forward transform and a cached inverse side by side.
 * TransformPoint(AxisDirection) can later swap the frame's Z axis between world up and world down,
 * and it rebuilds that inverse each time. GetPointsForTransform gives callers the defining samples
 * plus one extra marked sample.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using UltimateTopographyEditTool.Tools;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class PlaneTransformer : IPointTransformer2
{
    private readonly Transform _transform;
    private Transform _reverseTransform;
    private readonly IToposolidDataStore _planeCreator;
    private readonly Document _document;
    private readonly CurvePointSample _zeroPoint;
    private readonly CurvePointSample _pointXInPlane;
    private readonly CurvePointSample _pointXZInPlane;

    public CurvePointSample GetZeroPoint()
    {
        return _zeroPoint;
    }

    public CurvePointSample GetPointXInPlane()
    {
        return _pointXInPlane;
    }

    public CurvePointSample GetPointXZInPlane()
    {
        return _pointXZInPlane;
    }

    private Transform CreateTransform()
    {
        Transform transform = Transform.Identity;
        transform.Origin = GetZeroPoint().GetElevatedPoint();
        // The X axis is the unit direction from the zero point to the X point, so these two
        // samples must not coincide.
        transform.BasisX = (GetPointXInPlane().GetElevatedPoint() - GetZeroPoint().GetElevatedPoint()).Normalize();

        var pointy = ((GetPointXZInPlane().GetElevatedPoint() - GetZeroPoint().GetElevatedPoint()).Normalize());

        // The normal is X crossed with the direction to the third point, so that point only has to
        // lie off the X line; collinear points leave Z without a direction. Y is then rebuilt as Z
        // cross X, which makes the three axes a right-handed orthonormal set.
        transform.BasisZ = transform.BasisX.CrossProduct(pointy).Normalize();
        transform.BasisY = transform.BasisZ.CrossProduct(transform.BasisX).Normalize();

        // The inverse is returned, so the result maps model points into the plane's local
        // coordinates rather than out of them.
        return transform.Inverse;
    }

    public XYZ TransformPoint(XYZ input)
    {
        return _transform.OfPoint(input);
    }

    public XYZ ReverseTransformXYZ(XYZ input)
    {
        return _reverseTransform.OfPoint(input);
    }

    public IList<CurvePointSample> GetPointsForTransform()
    {
        double sign = _transform.BasisZ.IsAlmostEqualTo(XYZ.BasisZ) == true ? 1 : 2;
        var elevate = new CurvePointSample(_document.GetElement(GetZeroPoint().GetElementId()) as CurveElement, sign, 0);
        elevate.SetMarker(AnchorSide.Preliminary);
        CurvePointSample myElevateElement = elevate;

        return new List<CurvePointSample> { GetZeroPoint(), GetPointXInPlane(), GetPointXZInPlane(), myElevateElement };
    }

    public void TransformPreliminaryElevatePoints()
    {
        _planeCreator.SetToposolidData(_document, this);
    }

    public Curve ReverseTransformCurve(Curve input)
    {
        return input.CreateTransformed(_reverseTransform);
    }

    public void TransformPoint(AxisDirection directionMode)
    {
        if (directionMode.Equals(AxisDirection.None))
        {
            return;
        }

        // The current orientation is read from BasisZ alone: world Z counts as TopDown and
        // anything else as Omnidirectional. A request that matches it returns with nothing
        // changed.
        AxisDirection currentDirection = _transform.BasisZ.IsAlmostEqualTo(XYZ.BasisZ) ? AxisDirection.TopDown : AxisDirection.Omnidirectional;
        if (currentDirection.Equals(directionMode))
        {
            return;
        }

        if (directionMode.Equals(AxisDirection.TopDown))
        {
            // Only Z and the origin's height change, and X and Y stay as they were: an origin of
            // (3, 4, 5) becomes (3, 4, -5). The cached inverse is rebuilt so that the reverse
            // methods follow the new frame.
            _transform.BasisZ = XYZ.BasisZ;
            _transform.Origin = new XYZ(_transform.Origin.X, _transform.Origin.Y, -_transform.Origin.Z);
            _reverseTransform = _transform.Inverse;
        }
        else if (directionMode.Equals(AxisDirection.Omnidirectional))
        {
            _transform.BasisZ = XYZ.BasisZ.Negate();
            _transform.Origin = new XYZ(_transform.Origin.X, _transform.Origin.Y, -_transform.Origin.Z);
            _reverseTransform = _transform.Inverse;
        }
    }

    public Curve TransformCurve(Curve input)
    {
        return input.CreateTransformed(_transform) as Line;
    }
}

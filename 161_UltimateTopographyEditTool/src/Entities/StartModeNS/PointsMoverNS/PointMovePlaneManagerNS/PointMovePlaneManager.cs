/*
 * Holds one plane with a matching coordinate frame and finds where a line through a point crosses
 * that plane. CreatePlane or SetPlane must run before ProjectOnPlane, because ProjectOnPlane uses
 * the stored frame.
 */
using Autodesk.Revit.DB;
using System.Linq;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsMoverNS.PointMovePlaneManagerNS;

internal class PointMovePlaneManager : IPointMovePlaneManager
{
    private Plane _plane;
    private Transform _transform;

    public void CreatePlane(XYZ normal, XYZ origin)
    {
        _plane = Plane.CreateByNormalAndOrigin(normal, origin);
        _transform = GetTransform(_plane);
    }

    public XYZ ProjectOnPlane(XYZ point, XYZ direction)
    {
        var line = Line.CreateUnbound(point, direction);
        var transformedPoints = Enumerable.Range(1, 3).Select(s => line.Evaluate(s, true)).Select(_transform.Inverse.OfPoint);
        var orderedPoints = transformedPoints.ToList();

        // A line parallel to the plane keeps a constant local Z and never meets the plane, so null
        // is returned.
        if (System.Math.Abs(orderedPoints[2].Z - orderedPoints[0].Z) < 1e-10)
        {
            return null;
        }

        // Interpolates local Z linearly between parameters 1 and 3 to find where Z is zero; with Z
        // values 4 and -2 the parameter is 1 + 2·4/6 ≈ 2.33.
        var relativeZ = 1 + 2 * (0 - orderedPoints[0].Z) / (orderedPoints[2].Z - orderedPoints[0].Z);
        return line.Evaluate(relativeZ, true);
    }

    public void SetPlane(Plane plane)
    {
        _plane = plane;
        _transform = GetTransform(plane);
    }

    private Transform GetTransform(Plane plane)
    {
        var transform = Transform.Identity;
        transform.Origin = plane.Origin;
        transform.BasisX = plane.XVec;
        transform.BasisY = plane.YVec;
        // The plane normal becomes the local Z axis, so the inverse transform gives a point's
        // height relative to the plane as its Z.
        transform.BasisZ = plane.Normal;

        return transform;
    }
}

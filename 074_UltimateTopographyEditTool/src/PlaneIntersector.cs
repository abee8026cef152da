using System;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class PlaneIntersector : IPlaneConsumer
{
    private Plane _plane;
    private Transform _transform;

    public PlaneIntersector()
    {
    }

    public void ApplySettings(XYZ normal, XYZ orginPoint)
    {
        _plane = Plane.CreateByNormalAndOrigin(normal, orginPoint);
        _transform = GetTransformFromPlane(_plane);
    }

    /// <summary>
    /// Returns the point where the unbounded line through p1 along the direction p2 meets the
    /// plane, or null when the line is close to parallel to it.
    /// </summary>
    public XYZ? IntersectLine(XYZ p1, XYZ p2)
    {
        var line = Line.CreateUnbound(p1, p2);

        // Samples the line at parameters 0 and 1 and maps both points into plane coordinates,
        // where the plane is Z = 0. The samples keep their parameter order so the root of the
        // linear interpolation maps back onto the line.
        var xYZs = Enumerable.Range(0, 2)
            .Select(i => line.Evaluate(i, false)).Select(i => _transform.Inverse.OfPoint(i))
            .ToList();

        if (Math.Abs(xYZs[1].Z - xYZs[0].Z) < 0.00001)
        {
            return null;
        }

        // Linear solve for local Z = 0. For example, Z values of -2 and 2 give t = 2/4 = 0.5. The
        // parameter is used as-is because the two samples sit at line parameters 0 and 1, so t
        // maps back onto the same line.
        var t = (0 - xYZs[0].Z) / (xYZs[1].Z - xYZs[0].Z);

        return line.Evaluate(t, false);
    }

    public void ProcessPlane(Plane plane)
    {
        _plane = plane;
        _transform = GetTransformFromPlane(plane);
    }

    /// <summary>
    /// Builds a frame whose origin and axes are the plane's, so the inverse transform gives points
    /// in plane-local coordinates.
    /// </summary>
    private Transform GetTransformFromPlane(Plane plane)
    {
        var transform = Transform.Identity;
        transform.Origin = plane.Origin;
        transform.BasisX = plane.XVec;
        transform.BasisY = plane.YVec;
        transform.BasisZ = plane.Normal;
        return transform;
    }
}

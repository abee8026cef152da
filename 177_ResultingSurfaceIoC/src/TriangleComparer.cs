using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Services.Common;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class TriangleComparer : ITriangleAdjacency
{
    /// <summary>The point's height (in the frame it is given in).</summary>
    public static double GetZAxis(EnvPoint point) => point.Z;

    /// <summary>The height that orders a line's ends in a border's frame (Z is the distance from its plane).</summary>
    public static double GetLengthByZAxisInsideTriangles(EnvPoint point) => point.Z;

    /// <summary>Above the plane of the frame.</summary>
    public static bool IsPointUpside(EnvPoint point) => point.Z > 0;

    /// <summary>Below the plane of the frame.</summary>
    public static bool IsPointUnderGround(EnvPoint point) => point.Z < 0;

    public bool AreAdjacent(ITriangle x, ITriangle y)
    {
        // Two bottoms of the same excavation surface are never treated as adjacent.
        if (IsResultingBottom(x) && IsResultingBottom(y))
        {
            return false;
        }
        if (IsExistingBottom(x) && IsExistingBottom(y))
        {
            return false;
        }
        // Triangles that share a valid cap host are not adjacent; an invalid id on either one
        // never counts as a match.
        if (HasSameCapHost(x, y))
        {
            return false;
        }
        return true;
    }

    private bool IsResultingBottom(ITriangle x)
    {
        return x.ExcavationType == ExcavationType.Resulting && x.Type == TriType.Bottom;
    }

    private bool IsExistingBottom(ITriangle x)
    {
        return x.ExcavationType == ExcavationType.Existing && x.Type == TriType.Bottom;
    }

    private bool HasSameCapHost(ITriangle x, ITriangle y)
    {
        if (x.CapHostId == ElementId.InvalidElementId || y.CapHostId == ElementId.InvalidElementId)
        {
            return false;
        }
        return x.CapHostId == y.CapHostId;
    }
}

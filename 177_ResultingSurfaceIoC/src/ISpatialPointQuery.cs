using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

using RTree;

using System.Collections.Generic;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface ISpatialPointQuery
{
    /// <summary>
    /// Returns a concrete List, while the rectangle overload below returns IList.
    /// </summary>
    List<EnvPoint> FindPointsWithin(IList<EnvPoint> points, double tolerance, bool flag);

    /// <summary>
    /// Looks up the nearest point within the given tolerance.
    /// </summary>
    EnvPoint FindNearestPoint(EnvPoint point, double tolerance);

    /// <summary>
    /// Clears the index used by the query methods.
    /// </summary>
    void ClearIndex();

    IList<EnvPoint> FindPointsWithin(Rectangle area);
}

using System.Collections.Generic;
using EnvTopo.GeometryEntities.ResultingSurfaceIoC.Utils;

namespace EnvTopo.Entities.RTreeXYZComparerNS
{
    /// <summary>
    /// Point deduplication within a tolerance; InitialiseAndDistinct must run before Nearest.
    /// </summary>
    public interface IRTreeXYZComparer
    {
        List<EnvPoint> InitialiseAndDistinct(IList<EnvPoint> points, double tolerance, bool isFlat);
        EnvPoint Nearest(EnvPoint point, double tolerance);
    }
}

using RTree;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using System.Collections.Generic;
using System.Linq;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Splits lines at points and at each other's crossings.
/// </summary>
internal interface LineSplitter
{
    IList<IRevitLine> SplitLine( IRevitLine line, IList<EnvPoint> points, double tolerance = 1E-05, double nearZeroTolerance = 1E-10);
    IList<IRevitLine> SplitLine(IRevitLine line, RTree<EnvPoint> pointTree, double tolerance);
    IList<EnvPoint> FindIntersectionPoints(IList<EnvLine> lines);
}

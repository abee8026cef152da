using ResultingSurfaceIoC.Entities.LineNS;

using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface ILineFactory
{
    /// <summary>
    /// Creates a line from its two end points.
    /// </summary>
    IRevitLine CreateLine(EnvPoint start, EnvPoint end);
}

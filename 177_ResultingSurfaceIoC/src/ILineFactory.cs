using ResultingSurfaceIoC.Entities.LineNS;

using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

internal interface ILineFactory
{
    /// <summary>
    /// Creates a line from its two end points.
    /// </summary>
    IRevitLine CreateLine(EnvPoint start, EnvPoint end);
}

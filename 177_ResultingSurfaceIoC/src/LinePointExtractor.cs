using System.Collections.Generic;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Gives the points of a set of lines at which they are split (SurfaceLineBuilder adds them to the lines' own ends).
/// </summary>
internal interface LinePointExtractor
{
    IList<EnvPoint> GetExtremities(IList<IRevitLine> lines);
}

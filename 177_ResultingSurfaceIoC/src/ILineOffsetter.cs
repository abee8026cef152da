using ResultingSurfaceIoC.Entities.LineNS;

using System.Collections.Generic;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface ILineOffsetter
{
    /// <summary>
    /// Returns a new line list offset by distance.
    /// </summary>
    IList<IRevitLine> OffsetLines(IList<IRevitLine> lines, double distance);
}

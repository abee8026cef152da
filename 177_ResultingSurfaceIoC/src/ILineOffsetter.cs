using ResultingSurfaceIoC.Entities.LineNS;

using System.Collections.Generic;

internal interface ILineOffsetter
{
    /// <summary>
    /// Returns a new line list offset by distance.
    /// </summary>
    IList<IRevitLine> OffsetLines(IList<IRevitLine> lines, double distance);
}

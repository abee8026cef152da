using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface ILineMerger
{
    /// <summary>
    /// Merges two line lists into one.
    /// </summary>
    IList<Line> MergeLines(IList<Line> lines, IList<Line> otherLines);
}

using System.Collections.Generic;

using Autodesk.Revit.DB;

internal interface ILineMerger
{
    /// <summary>
    /// Merges two line lists into one.
    /// </summary>
    IList<Line> MergeLines(IList<Line> lines, IList<Line> otherLines);
}

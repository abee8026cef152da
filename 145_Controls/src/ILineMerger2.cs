using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface ILineMerger2
{
    /// <summary>
    /// Takes two line lists and returns one list.
    /// </summary>
    IList<Line> MergeLines(IList<Line> p0, IList<Line> p1);
}

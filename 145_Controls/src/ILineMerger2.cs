using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface ILineMerger2
{
    /// <summary>
    /// Takes two line lists and returns one list.
    /// </summary>
    IList<Line> MergeLines(IList<Line> p0, IList<Line> p1);
}

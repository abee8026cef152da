using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on LineDeduplicator, its implementation.
/// </summary>
internal interface ISegmentSmoother
{
    IList<(XYZ, XYZ)> Filter(IList<(XYZ, XYZ)> points);
}

using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Tools;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on TopographyPointCollector, its implementation.
/// </summary>
internal interface IPointExtractor
{
    IList<XYZ> GetBoundaryPoints(Element selectedElement);
    IList<XYZ> GetOutlinePoints(Element selectedElement);
    IList<XYZ> GetSplitPoints(Element selectedElement);
}

using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IElementMapper
{
    /// <summary>
    /// A transform is passed with the element.
    /// </summary>
    IList<TopologyCollector> MapElements(Document p0, Element p1, Transform p2);
}

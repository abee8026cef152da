using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using RTree;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on ElementsInRegionFilter, its implementation.
/// </summary>
internal interface IJunctionBuilder
{
    IList<IEditCommand> BuildJunctions(UIDocument uiDocument, IList<XYZ> region);
}

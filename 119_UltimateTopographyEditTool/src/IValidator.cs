using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on ToposolidSlabService, its implementation.
/// </summary>
internal interface IValidator
{
    bool Validate(Document d, TopographyBuilder contour);
}

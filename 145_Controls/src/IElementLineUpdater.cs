using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Replaces or updates the lines held by the element.
/// </summary>
internal interface IElementLineUpdater
{
    void UpdateElementLines(Element element, IList<Line> lines);
}

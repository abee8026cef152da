using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Point = System.Drawing.Point;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on ViewPointResolver, its implementation.
/// </summary>
internal interface IScreenPointConverter
{
    XYZ ToModelPoint(UIDocument uiDocument, Point screenPoint);
    XYZ ToModelPoint(UIView uiView, View view, double x, double y);
}

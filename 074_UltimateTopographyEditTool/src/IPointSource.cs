using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on PointPickCommand, its implementation.
/// </summary>
internal interface IPointSource
{
    IList<XYZ> PickPoints(UIApplication uiApplication);
}

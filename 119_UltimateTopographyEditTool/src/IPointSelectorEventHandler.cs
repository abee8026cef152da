using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on ZoomToRectangleHandler, its implementation.
/// </summary>
internal interface IPointSelectorEventHandler
{
    void HandlePointSelection(XYZ firstPoint, XYZ secondPoint);
    System.Boolean HasPoints();
    void HandlePointSelection(UIDocument uiDocument);
}

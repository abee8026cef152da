using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using System;
using System.Collections.Generic;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS.SketchPlaneFactoriesNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoBordersDefinerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on SketchPlaneViewManager, its implementation.
/// </summary>
internal interface IToolEventHandler
{
    void ApplyOptions( UIApplication uia);
    void ApplyOptions(double sketchPlaneLevel);
    void ApplyOptions();
    void OnDeactivate(UIApplication uia);
}

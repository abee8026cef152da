using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ToolStep = UltimateTopographyEditTool.Common.EnumsNS.MainMode;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on TopographyEditWorkflow, its implementation.
/// </summary>
internal interface ISurfaceUpdater
{
    void UpdateSurface(Autodesk.Revit.UI.UIApplication application, Autodesk.Revit.DB.Architecture.TopographySurface surface);
}

using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on TopographyEditWorkflow2, its implementation.
/// </summary>
internal interface IAddinState
{
    (bool isSuccess, bool isCancel) GetAddinState(UIApplication uiApplication);
}

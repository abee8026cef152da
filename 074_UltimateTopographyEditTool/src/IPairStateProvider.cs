using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS;
using Common = UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on PlacementCommandRunner, its implementation.
/// </summary>
internal interface IPairStateProvider
{
    (bool, bool) GetPairState(UIApplication app);
    int GetPairState();
}

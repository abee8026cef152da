using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using Common = UltimateTopographyEditTool.Common;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on LineRubberBandTool, its implementation.
/// </summary>
internal interface IGeometryAnchor
{
}

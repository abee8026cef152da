using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InsertLineFamilyNS.FamilyInserterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using ToolStep = UltimateTopographyEditTool.Common.EnumsNS.MainMode;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on AddLinesCommand, its implementation.
/// </summary>
internal interface IIdleHandler
{
    void __nddb16f258e05fbbe1f8b627a(UIApplication application);
}

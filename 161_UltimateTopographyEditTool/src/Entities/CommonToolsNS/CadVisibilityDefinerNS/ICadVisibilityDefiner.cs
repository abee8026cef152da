/*
 * Declares one call that takes a UIApplication and returns the CadElement list, with no separate
 * Init.
 */
using System.Collections.Generic;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CadVisibilityDefinerNS
{
    internal interface ICadVisibilityDefiner
    {
        IList<CadElement> DefineVisibility(UIApplication uiApplication);
    }
}

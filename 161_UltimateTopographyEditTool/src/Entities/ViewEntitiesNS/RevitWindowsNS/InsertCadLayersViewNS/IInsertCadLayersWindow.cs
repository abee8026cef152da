/*
 * Show takes the UIApplication and a Reference and returns a Boolean.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InsertCadLayersViewNS
{
    internal interface IInsertCadLayersWindow
    {
        Boolean Show(UIApplication uiApplication, Reference reference);
    }
}

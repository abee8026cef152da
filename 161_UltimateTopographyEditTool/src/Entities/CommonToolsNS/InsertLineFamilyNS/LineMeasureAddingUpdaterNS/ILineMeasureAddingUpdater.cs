/*
 * Register takes a UIControlledApplication, UnRegister takes no arguments, and GetElementId
 * returns an ElementId.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InsertLineFamilyNS.LineMeasureAddingUpdaterNS
{
    internal interface ILineMeasureAddingUpdater
    {
        void Register ( UIControlledApplication uiControledapp );
        void UnRegister ();
        ElementId GetElementId ();
    }
}

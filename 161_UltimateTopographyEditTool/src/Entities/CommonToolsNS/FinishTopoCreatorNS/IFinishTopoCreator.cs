/*
 * Has one Create call that takes a UIApplication and a ReferenceGeometry and returns an ElementId.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS
{
    internal interface IFinishTopoCreator
    {
        ElementId Create(UIApplication uiApp, ReferenceGeometry referenceGeometry);
    }
}

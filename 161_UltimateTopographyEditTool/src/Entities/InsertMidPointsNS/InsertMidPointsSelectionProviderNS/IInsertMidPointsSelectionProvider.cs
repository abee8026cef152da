/*
 * Declares a single entry point that starts from a UIApplication.
 */
namespace UltimateTopographyEditTool.Entities.InsertMidPointsNS.InsertMidPointsSelectionProviderNS
{
    interface IInsertMidPointsSelectionProvider
    {
        void Start(Autodesk.Revit.UI.UIApplication uiapp);
    }
}

/*
 * Declares a preview that Init seeds with a UIApplication and a first XYZ, and that Rebuild
 * updates with a second XYZ. Reset takes no arguments, and PreviewId is read-only.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace UltimateTopographyEditTool.Entities.InsertMidPointsNS.InsertMidPointsSelectionPreviewCreatorNS
{
    interface IInsertMidPointsSelectionPreviewCreator
    {
        void Init(Autodesk.Revit.UI.UIApplication uiApp, XYZ iniPoint);
        void Rebuild(XYZ secondPoint);
        void Reset();
        ElementId PreviewId { get; }
    }
}

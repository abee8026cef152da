/*
 * Declares a view-switching contract whose setup and teardown both receive the Revit
 * UIApplication, and whose SetPreviousView reports its outcome as a bool.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS
{
    public interface IViewChangeManager
    {
        void Init(UIApplication uiApplication);
        void Disable(UIApplication uiApplication);
        bool SetPreviousView();
    }
}

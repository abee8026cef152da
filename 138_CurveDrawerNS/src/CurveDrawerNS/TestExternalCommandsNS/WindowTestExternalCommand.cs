/*
 * Test command that builds a curve drawer manager with default options and passes its two panels
 * to the panel switcher.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;


namespace CurveDrawerNS.TestExternalCommandsNS
{
    [Transaction(TransactionMode.Manual)]
    public class WindowTestExternalCommand : IExternalCommand
    {
        

        public WindowTestExternalCommand()
        {
        }

        /// <summary>
        /// Opens the drawer's panels in their own window over the host.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var uiApplication = commandData.Application;
            var manager = new CurveDrawerNS.PublicClassesNS.CurveDrawerManager();
            // Init must come first because the panels are null before it; with default options,
            // both panels are created.
            manager.Init(uiApplication);
            ServiceLocator.Get<IPanelSwitcher>().SwitchPanel(uiApplication, manager.MainUserControl, manager.AdditionalUserControl);
            return Result.Succeeded;
        }
    }
}

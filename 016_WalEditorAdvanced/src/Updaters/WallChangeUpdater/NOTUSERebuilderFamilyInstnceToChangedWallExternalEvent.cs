/*
 * Holds a CuttingManager in an external event handler. RebuilderFamilyInstnceToChangedWall.Run
 * creates a new ExternalEvent for such a handler and raises it on each call.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;


using WalEditorAdvanced.General;
using WalEditorAdvanced.StorageWork;

using WalEditorAdvancedData;

namespace WalEditorAdvanced.Updaters.WallChangeUpdater
{
    internal class NOTUSERebuilderFamilyInstnceToChangedWallExternalEvent : IExternalEventHandler
    {
        private Document doc;
        private CuttingManager cuttingManager;
        public NOTUSERebuilderFamilyInstnceToChangedWallExternalEvent(CuttingManager cuttingManager)
        {
            this.cuttingManager = cuttingManager;
        }
        public void Execute(UIApplication app)
        {

        }
        public string GetName()
        {
            return "Should-Yes";
        }
    }
    internal class RebuilderFamilyInstnceToChangedWall
    {
        public RebuilderFamilyInstnceToChangedWall()
        {
        }
        public static void Run(UIApplication app, CuttingManager cuttingManager)
        {
            // Raise only queues the request; Revit calls Execute later, when it can run API code,
            // not during Run.
            ExternalEvent.Create(new NOTUSERebuilderFamilyInstnceToChangedWallExternalEvent(cuttingManager)).Raise();
        }
    }
}

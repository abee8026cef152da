/*
 * Enters mesh control mode by removing the grid inside an assimilated transaction group and then
 * raising the rebuild-sketch-mesh event. That event runs after this handler returns, so the grid
 * removal is already in the document when the rebuild starts.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ModifyTopography.Builders;
using ModifyTopography.Common.Entities.StateController;
using ModifyTopography.Common.Settings;
using ModifyTopography.Common.Transactions;
using ModifyTopography.EditModes.MeshControlEditMode;
using ModifyTopography.EditModes.SculpturingEditMode;
using ModifyTopography.Others;

namespace ModifyTopography.Handlers.ExternalEvents.EditModeHandlers
{
    internal class MeshControlModeHandler :IExternalEventHandler
    {
        public static ExternalEvent Instance;
        public string GetName() => "Mesh Control Mode External Handler";
        public void Execute(UIApplication uiapp)
        {
            var flag = DocumentChecker.Validator(uiapp);
            if (!flag)
                return;
            
            if (PluginSettings.ModifyTopographyCommandIsValid)
            {
                using (var transactionGroup = new TransactionGroup(GlobalSettings.Document))
                {
                    transactionGroup.Start("Modify Topography Command");
                    GridBuilder.RemoveGrid();
                    // Assimilate keeps the grid removal as one undo step.
                    transactionGroup.Assimilate();
                }

                PluginSettings.ExternalEventRequest = RebuildSketchMeshHandler.Instance.Raise();

            }
        }
    }
}

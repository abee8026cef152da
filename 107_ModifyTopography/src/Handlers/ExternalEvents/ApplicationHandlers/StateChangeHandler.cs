/*
 * Restores the topography element to the active saved state when the external event is raised,
 * inside a transaction group named "Modify Topography Command", which is the name
 * ClosingCommandHandler looks for in the undo list. The state is loaded into whichever is valid,
 * TopoContainer's surface or its toposolid, with the surface checked first. Afterwards the window
 * and object picking are re-enabled and the group is assimilated.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ModifyTopography.Builders;
using ModifyTopography.Common.Entities.ModifyTopographyEntities;
using ModifyTopography.Common.Entities.StateController;
using ModifyTopography.Common.Settings;
using ModifyTopography.Geometry;
using ModifyTopography.Others;
using ModifyTopography.UI.Tools;

namespace ModifyTopography.Handlers.ExternalEvents.ApplicationHandlers
{
    /// <summary>
    /// Provides the ability to use Revit IExternalEventHandler (Handler) for the state changing
    /// </summary>
    internal class StateChangeHandler : IExternalEventHandler
    {
        /// <summary>
        /// IExternalEventHandler implementation
        /// </summary>
        public static ExternalEvent Instance;

        /// <summary>
        /// Returns the name for the handler
        /// </summary>
        public string GetName()
        {
            return "State Change External Handler";
        }

        /// <summary>
        /// Method to execute for the handler
        /// </summary>
        public void Execute(UIApplication uiapp)
        {
            bool isValid = DocumentChecker.Validator(uiapp);
            if (!isValid) return;
            if (!PluginSettings.ModifyTopographyCommandIsValid) return;

            // Assimilate merges every transaction started inside the group into one undo entry, so
            // a state change is undone as a whole.
            using (var transactionGroup = new TransactionGroup(GlobalSettings.Document))
            {
                transactionGroup.Start("Modify Topography Command");

                if (TopoContainer.TopographySurface?.IsValidObject is true)
                {
                    // Surfaces with editable points are loaded from the stored state alone. Other
                    // surfaces go through NonNativeTopographyFunctions, which also gets the live
                    // surface, and the active state's element is cast to TopographySurfaceMT.
                    if (TopoContainer.TopographySurface.ArePointsEditable)
                        TopographyFunctions.LoadTopographySurfaceState(ModifyTopographyStatesController.ActiveState.TopoElementMT);
                    else
                        NonNativeTopographyFunctions.LoadTopographySurfaceState((TopographySurfaceMT)ModifyTopographyStatesController.ActiveState.TopoElementMT, TopoContainer.TopographySurface);
                }
                else if (TopoContainer.Toposolid?.IsValidObject is true)
                    ToposolidFunctions.LoadingToposolidState((ToposolidMT)ModifyTopographyStatesController.ActiveState.TopoElementMT);

                GridBuilder.CreateGrid(true);

                PluginSettings.PrimaryWindow.IsEnabled = true;
                PickObjectManager.IsEnabled = true;
                GridBuilder.RemoveGrid();
                transactionGroup.Assimilate();
            }
        }
    }
}

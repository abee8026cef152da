/*
 * Runs inflation mode inside a transaction group and keeps or discards its result. If the command
 * is still valid and the state controller asks for changes to be assimilated, the group becomes
 * one undo step. The current topography is then recorded as a new inflation state, and the
 * edit-mode visuals are switched to none. Any other outcome rolls the group back, with the view
 * saved before the rollback and restored after it.
 */
using ModifyTopographyEntities = ModifyTopography.Common.Entities.ModifyTopographyEntities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using ModifyTopography.Builders;
using ModifyTopography.Common.Entities;
using ModifyTopography.Common.Entities.ModifyTopographyEntities;
using ModifyTopography.Common.Entities.StateController;
using ModifyTopography.Common.Settings;
using ModifyTopography.Common.Transactions;
using ModifyTopography.EditModes;
using ModifyTopography.EditModes.InflationEditMode;
using ModifyTopography.Others;
using ModifyTopography.UI.Tools;
using ModifyTopography.Visual;

namespace ModifyTopography.Handlers.ExternalEvents.EditModeHandlers
{
    internal class InflationModeHandler :IExternalEventHandler
    {
        public static ExternalEvent Instance;
        public string GetName() => "Inflation Mode External Handler";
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
                    InflationModeManager.StartInflationMode();
                    // Validity is checked again because StartInflationMode has run in between.
                    if ( PluginSettings.ModifyTopographyCommandIsValid &&
                        ModifyTopographyStatesController.StateOfChanges.Equals(StateOfChanges.AssimilateChanges))
                    {
                        GridBuilder.RemoveGrid();
                        // Assimilate merges the group's transactions into a single undo entry; the
                        // change flag is then cleared because those changes are now in the
                        // document.
                        transactionGroup.Assimilate();
                        ModifyTopographyStatesController.Changes = Changes.Absent;
                        // The snapshot prefers the topography surface and uses the toposolid only
                        // when no valid surface exists; if neither is valid, the state is added
                        // with a null element.
                        ModifyTopographyEntities.TopoElementMT topoElementMT = null;
                        if (ModifyTopographyEntities.TopoContainer.TopographySurface?.IsValidObject == true)
                            topoElementMT = new TopographySurfaceMT(ModifyTopographyEntities.TopoContainer
                                .TopographySurface);
                        else if (ModifyTopographyEntities.TopoContainer.Toposolid?.IsValidObject == true)
                            topoElementMT =
                                new ToposolidMT(ModifyTopographyEntities.TopoContainer.Toposolid);
                        

                        var newState = new ModifyTopographyState(EditMode.Inflation, topoElementMT);
                        ModifyTopographyStatesController.Add(newState);

                        // The primary window is disabled while the visuals change and re-enabled
                        // once they are done.
                        PluginSettings.PrimaryWindow.IsEnabled = false;
                        EditModeManager.ChangeVisualForCurrentEditMode(EditMode.None, false);
                        
                        PluginSettings.PrimaryWindow.IsEnabled = true;
                    }
                    else
                    {
                        PluginSettings.ViewNavigator = new ViewNavigator();
                        PluginSettings.ViewNavigator.Save(GlobalSettings.UIdocument);
                        transactionGroup.RollBack();
                        try
                        {
                            PluginSettings.ViewNavigator?.Restore();
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                }
            }
        }
    }
}

/*
 * Runs the Smoothing edit mode from an external event inside a transaction group named "Modify
 * Topography Command". When StartSmoothingMode returns, the states controller decides the outcome.
 * If it asks for changes to be assimilated, the group becomes one undo step and a snapshot of the
 * current surface or toposolid is added as a new Smoothing state. Otherwise the group is rolled
 * back and the view saved just before is restored.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ModifyTopography.Common.Entities;
using ModifyTopography.Common.Settings;
using ModifyTopography.EditModes;
using ModifyTopography.EditModes.SmoothingEditMode;
using ModifyTopography.Others;
using ModifyTopography.Visual;
using System;

namespace ModifyTopography.Handlers.ExternalEvents.EditModeHandlers
{
    /// <summary>
    /// Provides the ability to use Revit IExternalEventHandler (Handler) for the modification mode "Smoothing"
    /// </summary>
    internal class SmoothingModeHandler : IExternalEventHandler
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
            return "Smoothing Mode External Handler";
        }

        /// <summary>
        /// Method to execute for the handler
        /// </summary>
        public void Execute(UIApplication uiapp)
        {
            bool isValid = DocumentChecker.Validator(uiapp);
            if (!isValid) return;
            if (!PluginSettings.ModifyTopographyCommandIsValid) return;

            using (var transactionGroup = new TransactionGroup(GlobalSettings.Document))
            {
                transactionGroup.Start("Modify Topography Command");

                // The mode runs inside the open group, so all of its model changes are either kept
                // as one undo step or discarded together below.
                SmoothingModeManager.StartSmoothingMode();
                // Command validity is checked again because it is read after the mode has run.
                if (PluginSettings.ModifyTopographyCommandIsValid && Common.Entities.StateController.ModifyTopographyStatesController.StateOfChanges.Equals(StateOfChanges.AssimilateChanges))
                {
                    Builders.GridBuilder.RemoveGrid();
                    transactionGroup.Assimilate();
                    // With the group committed, Changes is reset and the snapshot below records
                    // the element as it is after smoothing.
                    Common.Entities.StateController.ModifyTopographyStatesController.Changes = Changes.Absent;

                    Common.Entities.ModifyTopographyEntities.TopoElementMT topoElementMt = null;
                    var topographySurface = Common.Entities.ModifyTopographyEntities.TopoContainer.TopographySurface;
                    // The surface takes precedence over the toposolid. If neither is valid, the
                    // state is added with a null element.
                    if (topographySurface?.IsValidObject is true)
                        topoElementMt = new Common.Entities.ModifyTopographyEntities.TopographySurfaceMT(Common.Entities.ModifyTopographyEntities.TopoContainer.TopographySurface);
                    else
                    {
                        var toposolid = Common.Entities.ModifyTopographyEntities.TopoContainer.Toposolid;
                        if (toposolid?.IsValidObject is true)
                            topoElementMt = new Common.Entities.ModifyTopographyEntities.ToposolidMT(Common.Entities.ModifyTopographyEntities.TopoContainer.Toposolid);
                    }
                    var modifyTopographyState = new Common.Entities.ModifyTopographyEntities.ModifyTopographyState(EditMode.Smoothing, topoElementMt);
                    Common.Entities.StateController.ModifyTopographyStatesController.Add(modifyTopographyState);

                    // The window stays disabled while the visuals switch back to EditMode.None.
                    PluginSettings.PrimaryWindow.IsEnabled = false;
                    EditModeManager.ChangeVisualForCurrentEditMode(EditMode.None, false);
                    PluginSettings.PrimaryWindow.IsEnabled = true;
                }
                else
                {
                    // The view is saved before the rollback and restored after it. Any failure
                    // during restore is ignored, so the handler still finishes normally after the
                    // rollback.
                    PluginSettings.ViewNavigator = new ViewNavigator();
                    PluginSettings.ViewNavigator.Save(GlobalSettings.UIdocument);

                    transactionGroup.RollBack();
                    try
                    {
                        PluginSettings.ViewNavigator?.Restore();
                    }
                    catch
                    { }
                }
            }
        }
    }
}

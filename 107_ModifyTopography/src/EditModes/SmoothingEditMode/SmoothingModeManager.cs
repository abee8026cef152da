/*
 * Smoothing.ShowPreview writes the smoothed points into the topography surface or toposolid. If
 * the command is still valid afterwards, this method enables applying the changes, marks the state
 * for rollback, rebuilds the grid and re-enables the window, and then settles the final state
 * depending on whether the preview button was clicked.
 */
using StateController = ModifyTopography.Common.Entities.StateController;
using ModifyTopography.EditModes.SmoothingEditMode;
using ModifyTopography.Builders;
using ModifyTopography.Common.Entities;
using ModifyTopography.Common.Settings;
using ModifyTopography.UI.Tools;

namespace ModifyTopography.EditModes.SmoothingEditMode
{
    /// <summary>
    /// Defines methods to start the smoothing edit mode.
    /// </summary>
    internal static class SmoothingModeManager
    {

        /// <summary>
        /// Starts the smoothing edit mode for deformations.
        /// </summary>
        public static void StartSmoothingMode()
        {
           Smoothing.ShowPreview();
           // Any invalid command after the preview leaves the window and state flags untouched.
           if (!PluginSettings.ModifyTopographyCommandIsValid) return;

            PluginSettings.PrimaryWindow.stackPanelApplyChanges.IsEnabled = true;
            StateController.ModifyTopographyStatesController.StateOfChanges = StateOfChanges.RollbackChanges;
            GridBuilder.IsGridUpdated = true;

            GridBuilder.CreateGrid(false);

            PluginSettings.PrimaryWindow.IsEnabled = true;

            //the next has to happen after setting IsEnabled = true;
            StateController.ModifyTopographyStatesController.Changes = Changes.SmoothingPresent;

            // After a preview click, picking is re-enabled and the state stays RollbackChanges;
            // otherwise the changes are marked to be assimilated directly.
            if (PluginSettings.IsShowPreviewClicked)
            {
                PickObjectManager.IsEnabled = true;
                if (!PluginSettings.ModifyTopographyCommandIsValid) return;
            }
            else
                StateController.ModifyTopographyStatesController.StateOfChanges = StateOfChanges.AssimilateChanges;
        }
    }
}

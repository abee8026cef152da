using StateController = ModifyTopography.Common.Entities.StateController;
using ModifyTopography.Builders;
using ModifyTopography.Common.Entities;
using ModifyTopography.Common.Settings;
using ModifyTopography.UI.Tools;

namespace ModifyTopography.EditModes.InflationEditMode
{
    /// <summary>
    /// Starts the inflation edit mode, as SmoothingModeManager starts smoothing: the inflated
    /// terrain is shown, the grid rebuilt over it, and the changes kept for rollback while a
    /// preview is asked for, else taken at once.
    /// </summary>
    internal static class InflationModeManager
    {
        public static void StartInflationMode()
        {
            Inflation.ShowPreview();
            if (!PluginSettings.ModifyTopographyCommandIsValid) return;

            PluginSettings.PrimaryWindow.stackPanelApplyChanges.IsEnabled = true;
            StateController.ModifyTopographyStatesController.StateOfChanges = StateOfChanges.RollbackChanges;
            GridBuilder.IsGridUpdated = true;
            GridBuilder.CreateGrid(false);
            PluginSettings.PrimaryWindow.IsEnabled = true;
            StateController.ModifyTopographyStatesController.Changes = Changes.InflationPresent;

            if (PluginSettings.IsShowPreviewClicked)
                PickObjectManager.IsEnabled = true;
            else
                StateController.ModifyTopographyStatesController.StateOfChanges = StateOfChanges.AssimilateChanges;
        }
    }
}

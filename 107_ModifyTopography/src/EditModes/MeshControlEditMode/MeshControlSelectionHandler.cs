using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ModifyTopography.Common;
using ModifyTopography.Common.Entities;
using ModifyTopography.Common.Settings;
using ModifyTopography.Extensions;
using ModifyTopography.Others;
using ModifyTopography.Selection;
using static ModifyTopography.Selection.SelectionFilters;
using ModifyTopography.Updaters;

namespace ModifyTopography.EditModes.MeshControlEditMode
{
    // This is the selection external event handler for the mesh control edit mode
    // to enable the selection of reference points before making sketch
    class MeshControlSelectionHandler : IExternalEventHandler
    {
        /// <summary>
        /// Raised from outside Revit's API context; Execute then runs inside it, where picking and
        /// selection calls are allowed.
        /// </summary>
        public static ExternalEvent Instance;
        public string GetName() => "Mesh Control Selection External Handler";

        public void Execute(UIApplication uiapp)
        {
            // Validate the document
            var isValid = DocumentChecker.Validator(uiapp);
            if (!isValid) return;

            // Exit if this command has exited
            if (!PluginSettings.ModifyTopographyCommandIsValid) return;

            // Disabled so the window cannot issue another command while the pick is in progress.
            PluginSettings.PrimaryWindow.IsEnabled = false;

            try
            {
                // When an UIDocument is detached from an external resource, the UIView may lose its graphical view
                GlobalSettings.UIdocument?.SetGraphicalView();

                // Cancelling the pick throws, which lands in the catch block below.
                var pickedRef = GlobalSettings.UIdocument.Selection.PickObject(ObjectType.Element,
                    new ReferencePointSelectionFilter(), MLService.Translate("msgSelectPoint"));
                var selectedElement = GlobalSettings.Document.GetElement(pickedRef);

                // Select the picked reference point element
                GlobalSettings.UIdocument.Selection.SetElementIds(new List<ElementId> { selectedElement.Id });

                // Subscribed only after a successful pick, so the tab listens to selection changes
                // only while a point is selected.
                SelectionHunterTab.Subscribe();

                // Re-enable the primary window
                PluginSettings.PrimaryWindow.IsEnabled = true;
            }
            catch (System.Exception)
            {
                // Failed to pick element (could have been cancelled)
                UpdaterRegistryManager.DisableUpdaters(GlobalSettings.Document);
                // Unsubscribes before the edit mode is reset, so no selection change is handled
                // while the mode is leaving.
                SelectionHunterTab.Unsubscribe();

                // Only mesh control mode is dropped on failure; any other current mode is kept and
                // refreshed below.
                if (EditModeManager.CurrentEditMode.Equals(EditMode.MeshControl)) EditModeManager.CurrentEditMode = EditMode.None;

                // Exit if this command has exited
                if (!PluginSettings.ModifyTopographyCommandIsValid) return;

                // The command may have closed while the pick was pending, so the window is touched
                // only if the command is still valid.
                PluginSettings.PrimaryWindow.IsEnabled = false;

                // Refresh the current edit mode
                EditModeManager.ChangeVisualForCurrentEditMode(EditModeManager.CurrentEditMode, true);

                // Re-enable the primary window
                PluginSettings.PrimaryWindow.IsEnabled = true;
            }
        }
    }
}

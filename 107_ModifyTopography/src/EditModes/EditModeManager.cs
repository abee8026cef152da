/*
 * Tracks which topography edit mode is active and keeps the primary window in step with it. A mode
 * switch goes through ChangeVisualForCurrentEditMode. That method first offers to record unapplied
 * changes as an undo state, then resets every mode button and highlights the chosen one. It then
 * refreshes the region button, the mode's panel, the undo/redo controls and the selection and
 * updater subscriptions before raising the UI external event. The static CurrentEditMode and
 * EditModePanels are shared by all these steps, and CreateEditModelPanels must run before
 * LoadEditModePanel, or the panel lookups find nothing.
 */
using ModifyTopographyEntities = ModifyTopography.Common.Entities.ModifyTopographyEntities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.UI;
using ModifyTopography.Common;
using ModifyTopography.Common.Entities;
using ModifyTopography.Common.Entities.ModifyTopographyEntities;
using ModifyTopography.Common.Entities.StateController;
using ModifyTopography.Common.Settings;
using ModifyTopography.Handlers;
using ModifyTopography.Handlers.ExternalEvents;
using ModifyTopography.UI.EditModePanels;
using ModifyTopography.UI.Tools;
using ModifyTopography.UI.Windows.Primary;
using ModifyTopography.Updaters;
using ModifyTopography.Selection;

namespace ModifyTopography.EditModes
{
    internal static class EditModeManager
    {
        /// <summary>
        /// Mode whose button is highlighted and whose panel is shown; None means no mode is
        /// selected, which is also the only state that shows the region button and enables
        /// undo/redo.
        /// </summary>
        public static EditMode CurrentEditMode = EditMode.None;
        /// <summary>
        /// Mode-to-panel pairs looked up with FirstOrDefault, so only the first entry for a mode is
        /// used. MeshControlEditPanelDisabled is stored under None, so a lookup for None returns
        /// that panel rather than nothing.
        /// </summary>
        public static List<(EditMode, UIElement)> EditModePanels = new List<(EditMode, UIElement)>();


        /// <summary>
        /// Builds one instance of each panel; these same instances are reused every time a mode is
        /// shown, so values entered in a panel persist between switches.
        /// </summary>
        public static void CreateEditModelPanels()
        {
            var smoothingEditPanel = new SmoothingEditPanel();
            EditModePanels.Add((EditMode.Smoothing, smoothingEditPanel));

            var inflationEditPanel = new InflationEditPanel();
            EditModePanels.Add((EditMode.Inflation, inflationEditPanel));

            var meshControlEditPanel = new MeshControlEditPanel();
            EditModePanels.Add((EditMode.MeshControl, meshControlEditPanel));

            var sculpturingEditPanel = new SculpturingEditPanel();
            EditModePanels.Add((EditMode.Sculpturing, sculpturingEditPanel));

            var meshControlEditPanelDisabled = new MeshControlEditPanelDisabled();
            EditModePanels.Add((EditMode.None, meshControlEditPanelDisabled));

            var selectionRegionPanel = new SelectionRegionPanel();
            EditModePanels.Add((EditMode.SelectionRegion, selectionRegionPanel));
        }


        /// <summary>
        /// When Changes is not Absent, asks the user whether to keep them. Yes pushes an undo state
        /// built from the pending change's mode and a snapshot of the current topography element.
        /// With either answer Changes is then reset to Absent.
        /// </summary>
        public static void CheckUnapplyedChanges()
        {
            if (!ModifyTopographyStatesController.Changes.Equals(Changes.Absent))
            {
                var taskDialog = new TaskDialog(PluginSettings.DialogTitle)
                {
                    MainContent = MLService.Translate("msgThereAreUnappliedChanges"),
                    MainIcon = TaskDialogIcon.TaskDialogIconInformation,
                    CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No,
                    DefaultButton = TaskDialogResult.Yes,
                    AllowCancellation = false,
                    TitleAutoPrefix = false
                };

                // Closing the primary window is blocked while the modal dialog is open and allowed
                // again once it returns.
                PrimaryWindowSettings.AllowClosingWindow = false;
                var taskDialogResult = taskDialog.Show();
                PrimaryWindowSettings.AllowClosingWindow = true;
                if (taskDialogResult.Equals(TaskDialogResult.Yes))
                {
                    // Stays None if Changes holds a value other than the four checked below.
                    var lastState = EditMode.None;

                    if (ModifyTopographyStatesController.Changes.Equals(Changes.SmoothingPresent))
                        lastState = EditMode.Smoothing;
                    else if (ModifyTopographyStatesController.Changes.Equals(Changes.InflationPresent))
                        lastState = EditMode.Inflation;
                    else if (ModifyTopographyStatesController.Changes.Equals(Changes.SculpturingPresent))
                        lastState = EditMode.Sculpturing;
                    else if (ModifyTopographyStatesController.Changes.Equals(Changes.MeshControlPresent))
                        lastState = EditMode.MeshControl;

                    // A valid TopographySurface is preferred over a Toposolid; if neither is
                    // valid, the undo state is created with a null element.
                    TopoElementMT topoElementBeforeApplying = null;

                    if (ModifyTopographyEntities.TopoContainer.TopographySurface?.IsValidObject == true)
                        topoElementBeforeApplying = new TopographySurfaceMT(ModifyTopographyEntities.TopoContainer.TopographySurface);
                    else if (ModifyTopographyEntities.TopoContainer.Toposolid?.IsValidObject == true)
                        topoElementBeforeApplying = new ToposolidMT(ModifyTopographyEntities.TopoContainer.Toposolid);
                    var lastUndoState = new ModifyTopographyState(lastState, topoElementBeforeApplying);
                    ModifyTopographyStatesController.Add(lastUndoState);
                }

                // Runs after both Yes and No, so declined changes are no longer tracked as
                // pending.
                ModifyTopographyStatesController.Changes = Changes.Absent;
            }
        }


        /// <summary>
        /// Acts as a toggle unless forcedLoading is set. For example, with CurrentEditMode =
        /// Smoothing, a call with Smoothing and forcedLoading false leaves no mode, all buttons
        /// plain and the panel area cleared. The same call with forcedLoading true keeps Smoothing
        /// and highlights its button again.
        /// </summary>
        public static void ChangeVisualForCurrentEditMode(EditMode newEditMode, bool forcedLoading = false)
        {
            if (!PluginSettings.ModifyTopographyCommandIsValid) return;

            // Pending changes are settled before the mode and panel are swapped.
            CheckUnapplyedChanges();
            // All buttons are reset before LoadPanel highlights one, so at most one button stays
            // highlighted.
            DisableAllEditModeButtons();

            if (forcedLoading)
                LoadPanel(newEditMode);
            else
            {
                if (CurrentEditMode.Equals(newEditMode))
                    CurrentEditMode = EditMode.None;
                else
                    LoadPanel(newEditMode);
            }

            // These steps read the CurrentEditMode just set above, so they must follow the toggle.
            ChangeVisualSelectionRegionSection();
            LoadEditModePanel();
            ChangeVisualUndoRedoControl();
            UnsubscribeSelectionHunterAndUpdater();

            // Leaves picking off and the preview flag cleared after every switch. The UIHandler
            // event is raised and its request result kept in ExternalEventRequest.
            PickObjectManager.IsEnabled = false;
            PluginSettings.IsShowPreviewClicked = false;
            PluginSettings.ExternalEventRequest = UIHandler.Instance.Raise();
        }


        /// <summary>
        /// Sets CurrentEditMode and highlights that mode's button with the highlight colors.
        /// SelectionRegion has no case here, so passing it leaves CurrentEditMode unchanged and
        /// highlights nothing.
        /// </summary>
        private static void LoadPanel(EditMode editMode)
        {
            switch (editMode)
            {
                case EditMode.None:
                    CurrentEditMode = EditMode.None;
                    break;
                case EditMode.Smoothing:
                    PluginSettings.PrimaryWindow.smoothingModeButton.btnCommand.Background = PrimaryWindowSettings.HighlightBackgroundColor;
                    PluginSettings.PrimaryWindow.smoothingModeButton.btnCommand.BorderBrush = PrimaryWindowSettings.HighlightBorderColor;
                    CurrentEditMode = EditMode.Smoothing;
                    break;
                case EditMode.Inflation:
                    PluginSettings.PrimaryWindow.inflationModeButton.btnCommand.Background = PrimaryWindowSettings.HighlightBackgroundColor;
                    PluginSettings.PrimaryWindow.inflationModeButton.btnCommand.BorderBrush = PrimaryWindowSettings.HighlightBorderColor;
                    CurrentEditMode = EditMode.Inflation;
                    break;
                case EditMode.MeshControl:
                    PluginSettings.PrimaryWindow.meshControlModeButton.btnCommand.Background = PrimaryWindowSettings.HighlightBackgroundColor;
                    PluginSettings.PrimaryWindow.meshControlModeButton.btnCommand.BorderBrush = PrimaryWindowSettings.HighlightBorderColor;
                    CurrentEditMode = EditMode.MeshControl;
                    break;
                case EditMode.Sculpturing:
                    PluginSettings.PrimaryWindow.sculpturingModeButton.btnCommand.Background = PrimaryWindowSettings.HighlightBackgroundColor;
                    PluginSettings.PrimaryWindow.sculpturingModeButton.btnCommand.BorderBrush = PrimaryWindowSettings.HighlightBorderColor;
                    CurrentEditMode = EditMode.Sculpturing;
                    break;
            }
        }


        /// <summary>
        /// Background and border are both set to the window background, so unselected buttons show
        /// no visible outline.
        /// </summary>
        private static void DisableAllEditModeButtons()
        {
            if (!PluginSettings.ModifyTopographyCommandIsValid) return;

            PluginSettings.PrimaryWindow.smoothingModeButton.btnCommand.Background = PluginSettings.PrimaryWindow.Background;
            PluginSettings.PrimaryWindow.smoothingModeButton.btnCommand.BorderBrush = PluginSettings.PrimaryWindow.Background;

            PluginSettings.PrimaryWindow.inflationModeButton.btnCommand.Background = PluginSettings.PrimaryWindow.Background;
            PluginSettings.PrimaryWindow.inflationModeButton.btnCommand.BorderBrush = PluginSettings.PrimaryWindow.Background;

            PluginSettings.PrimaryWindow.meshControlModeButton.btnCommand.Background = PluginSettings.PrimaryWindow.Background;
            PluginSettings.PrimaryWindow.meshControlModeButton.btnCommand.BorderBrush = PluginSettings.PrimaryWindow.Background;

            PluginSettings.PrimaryWindow.sculpturingModeButton.btnCommand.Background = PluginSettings.PrimaryWindow.Background;
            PluginSettings.PrimaryWindow.sculpturingModeButton.btnCommand.BorderBrush = PluginSettings.PrimaryWindow.Background;
        }


        /// <summary>
        /// The region editing button is visible only while no mode is active.
        /// </summary>
        private static void ChangeVisualSelectionRegionSection()
        {
            if (!PluginSettings.ModifyTopographyCommandIsValid) return;

            if (CurrentEditMode.Equals(EditMode.None))
                PluginSettings.PrimaryWindow.btnEditRegion.Visibility = Visibility.Visible;
            else
                PluginSettings.PrimaryWindow.btnEditRegion.Visibility = Visibility.Collapsed;
        }


        /// <summary>
        /// In every mode except MeshControl, the SelectionHunterTab subscription and the updaters
        /// for GlobalSettings.Document are turned off; MeshControl keeps them active.
        /// </summary>
        public static void UnsubscribeSelectionHunterAndUpdater()
        {
            if (!CurrentEditMode.Equals(EditMode.MeshControl))
            {
                SelectionHunterTab.Unsubscribe();
                UpdaterRegistryManager.DisableUpdaters(GlobalSettings.Document);
            }
        }


        /// <summary>
        /// Undo and redo are usable only with no mode active, and each is enabled only when its
        /// stack has at least one state. Disabled controls are dimmed to opacity 0.35 and enabled
        /// ones restored to 1.
        /// </summary>
        public static void ChangeVisualUndoRedoControl()
        {
            if (!PluginSettings.ModifyTopographyCommandIsValid) return;

            if (CurrentEditMode.Equals(EditMode.None))
            {
                if (!ModifyTopographyStatesController.UndoStates.Any())
                {
                    PluginSettings.PrimaryWindow.undoRedoControl.undoControl.IsEnabled = false;
                    PluginSettings.PrimaryWindow.undoRedoControl.undoControl.Opacity = 0.35;
                }
                else
                {
                    PluginSettings.PrimaryWindow.undoRedoControl.undoControl.IsEnabled = true;
                    PluginSettings.PrimaryWindow.undoRedoControl.undoControl.Opacity = 1;
                }

                if (!ModifyTopographyStatesController.RedoStates.Any())
                {
                    PluginSettings.PrimaryWindow.undoRedoControl.redoControl.IsEnabled = false;
                    PluginSettings.PrimaryWindow.undoRedoControl.redoControl.Opacity = 0.35;
                }
                else
                {
                    PluginSettings.PrimaryWindow.undoRedoControl.redoControl.IsEnabled = true;
                    PluginSettings.PrimaryWindow.undoRedoControl.redoControl.Opacity = 1;
                }
            }
            else
            {
                PluginSettings.PrimaryWindow.undoRedoControl.undoControl.IsEnabled = false;
                PluginSettings.PrimaryWindow.undoRedoControl.redoControl.IsEnabled = false;
                PluginSettings.PrimaryWindow.undoRedoControl.undoControl.Opacity = 0.35;
                PluginSettings.PrimaryWindow.undoRedoControl.redoControl.Opacity = 0.35;
            }
        }


        /// <summary>
        /// Empties the panel container, then adds the current mode's panel. The Apply section is
        /// shown for Smoothing, Inflation, and MeshControl without a grid region, and hidden
        /// otherwise.
        /// </summary>
        private static void LoadEditModePanel()
        {
            if (!PluginSettings.ModifyTopographyCommandIsValid) return;

            PluginSettings.PrimaryWindow.stackPanelEditModePanel.Children.Clear();
            if (CurrentEditMode.Equals(EditMode.None))
            {
                PluginSettings.PrimaryWindow.stackPanelEditModePanel.Children.Clear();
                PluginSettings.PrimaryWindow.stackPanelApplyChanges.Visibility = Visibility.Collapsed;
            }
            else if (CurrentEditMode.Equals(EditMode.Smoothing))
            {
                var smoothingEditPanel = EditModePanels.FirstOrDefault(x => x.Item1.Equals(EditMode.Smoothing)).Item2 as SmoothingEditPanel;
                smoothingEditPanel.btnShowPreview.IsEnabled = true;
                PluginSettings.PrimaryWindow.stackPanelEditModePanel.Children.Add(smoothingEditPanel);
                PluginSettings.PrimaryWindow.stackPanelApplyChanges.Visibility = Visibility.Visible;
                PluginSettings.PrimaryWindow.stackPanelApplyChanges.IsEnabled = true;
            }
            else if (CurrentEditMode.Equals(EditMode.Inflation))
            {
                var inflationEditPanel = EditModePanels.FirstOrDefault(x => x.Item1.Equals(EditMode.Inflation)).Item2 as InflationEditPanel;
                // Preview is allowed only for a nonzero inflation degree: a slider at 0.0 disables
                // the button, while 0.5 enables it.
                inflationEditPanel.btnShowPreview.IsEnabled = inflationEditPanel.sliderInflationDegree.Value.Equals(0.0) ? false : true;
                PluginSettings.PrimaryWindow.stackPanelEditModePanel.Children.Add(inflationEditPanel);
                PluginSettings.PrimaryWindow.stackPanelApplyChanges.Visibility = Visibility.Visible;
                PluginSettings.PrimaryWindow.stackPanelApplyChanges.IsEnabled = true;
            }
            else if (CurrentEditMode.Equals(EditMode.MeshControl))
            {
                // Without a grid region the full mesh control panel is shown. With a region set,
                // the disabled variant stored under None is shown instead and Apply is hidden.
                if (EditingSettings.GridSettings.Region == null)
                {
                    var meshControlEditPanel = EditModePanels.FirstOrDefault(x => x.Item1.Equals(EditMode.MeshControl)).Item2 as MeshControlEditPanel;
                    meshControlEditPanel.btnShowPreview.IsEnabled = true;
                    PluginSettings.PrimaryWindow.stackPanelEditModePanel.Children.Add(meshControlEditPanel);
                    PluginSettings.PrimaryWindow.stackPanelApplyChanges.Visibility = Visibility.Visible;
                    PluginSettings.PrimaryWindow.stackPanelApplyChanges.IsEnabled = true;
                }
                else
                {
                    var meshControlEditPanelDisabled = EditModePanels.FirstOrDefault(x => x.Item1.Equals(EditMode.None)).Item2 as MeshControlEditPanelDisabled;
                    PluginSettings.PrimaryWindow.stackPanelEditModePanel.Children.Add(meshControlEditPanelDisabled);
                    PluginSettings.PrimaryWindow.stackPanelApplyChanges.Visibility = Visibility.Collapsed;
                    PluginSettings.PrimaryWindow.stackPanelApplyChanges.IsEnabled = false;
                }
            }
            else if (CurrentEditMode.Equals(EditMode.Sculpturing))
            {
                // Sculpturing shows its panel but hides and disables the Apply section; its
                // preview button state is left as it was.
                var sculpturingEditPanel = EditModePanels.FirstOrDefault(x => x.Item1.Equals(EditMode.Sculpturing)).Item2 as SculpturingEditPanel;
                PluginSettings.PrimaryWindow.stackPanelEditModePanel.Children.Add(sculpturingEditPanel);
                PluginSettings.PrimaryWindow.stackPanelApplyChanges.Visibility = Visibility.Collapsed;
                PluginSettings.PrimaryWindow.stackPanelApplyChanges.IsEnabled = false;
            }
        }


        /// <summary>
        /// Enables or disables the grid step box, rotation slider and rotation box together. Unlike
        /// the other window updates, there is no ModifyTopographyCommandIsValid check here.
        /// </summary>
        public static void GridControlsAvailability(bool isEnabled)
        {
            PluginSettings.PrimaryWindow.gridStepTextBox.IsEnabled = isEnabled;
            PluginSettings.PrimaryWindow.gridRotationSlider.IsEnabled = isEnabled;
            PluginSettings.PrimaryWindow.gridRotationTextBox.IsEnabled = isEnabled;
        }
    }
}

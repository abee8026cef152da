/*
 * Holds the active topography edit mode as shared static state and mirrors it in the primary
 * window. It controls the mode-button highlight, the contents of the edit-panel area, the
 * apply-changes section, the selection-region button and the undo/redo buttons.
 * ChangeVisualForCurrentEditMode is the main entry point. It first offers to record any unapplied
 * changes, then clears all button highlights and toggles or forces the new mode. It then refreshes
 * every window section from the final CurrentEditMode and raises a UI external event.
 * CreateEditModelPanels has to fill the panel list before LoadEditModePanel can find any panel to
 * show.
 */
using Autodesk.Revit.UI;
using CommonTools.CustomMessages;
using CommonTools.Services;
using ModifyTopography.Common;
using ModifyTopography.Common.Entities;
using ModifyTopography.Common.Entities.StateController;
using ModifyTopography.Common.Settings;
using ModifyTopography.Selection;
using ModifyTopography.UI.EditModePanels;
using ModifyTopography.UI.Tools;
using ModifyTopography.Updaters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using static Autodesk.Revit.DB.Architecture.TopographyEditScope;
using ModifyTopography.Common.Entities.ModifyTopographyEntities;
using ModifyTopography.UI.Windows.Primary;
using ModifyTopography.Handlers.ExternalEvents;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB;

namespace ModifyTopography.EditModes
{
    internal static class EditModeManager
    {
        /// <summary>
        /// Shared mode state that the visual refresh methods read. None means no mode is selected.
        /// Within this class it changes only through LoadPanel or through the same-button toggle in
        /// ChangeVisualForCurrentEditMode.
        /// </summary>
        public static EditMode CurrentEditMode = EditMode.None;

        /// <summary>
        /// Pairs each mode with its panel instance. Lookups take the first matching entry, so the
        /// same panel objects are reused every time a mode is shown. If no entry matches,
        /// FirstOrDefault gives a default tuple whose Item2 is null.
        /// </summary>
        public static List<(EditMode, UIElement)> EditModePanels = new List<(EditMode, UIElement)> { };

        /// <summary>
        /// Creates one panel per mode and appends it. A second call adds duplicates, but lookups
        /// keep returning the first instances.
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

            // The disabled mesh-control panel is stored under EditMode.None. LoadEditModePanel
            // looks it up by that key when a grid region already exists.
            var meshControlEditPanelDisabled = new MeshControlEditPanelDisabled();
            EditModePanels.Add((EditMode.None, meshControlEditPanelDisabled));

            var selectionRegionPanel = new SelectionRegionPanel();
            EditModePanels.Add((EditMode.SelectionRegion, selectionRegionPanel));
        }

        /// <summary>
        /// Метод проверяет, были ли до нажатия на кнопку изменения коммита в плагине без сохранения результатов.
        /// </summary>
        public static void CheckUnapplyedChanges()
        {
            // Any Changes value other than Absent means an edit was previewed but not applied, so
            // the user is asked whether to keep it as a state.
            if (!StateController.ModifyTopographyStatesController.Changes.Equals(Changes.Absent))
            {
                TaskDialog dialog = new TaskDialog(PluginSettings.DialogTitle)
                {
                    MainContent = MLService.Translate("msgThereAreUnappliedChanges"),
                    MainIcon = TaskDialogIcon.TaskDialogIconInformation,
                    CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No,
                    DefaultButton = TaskDialogResult.Yes,
                    AllowCancellation = false,
                    TitleAutoPrefix = false
                };

                // Window closing is blocked only while the modal dialog is open and is allowed
                // again as soon as the user answers.
                PrimaryWindowSettings.AllowClosingWindow = false;
                var res = dialog.Show();
                PrimaryWindowSettings.AllowClosingWindow = true;

                // On Yes the pending change is stored as a new state. On No it is simply dropped,
                // because both paths reset Changes below.
                if (res.Equals(TaskDialogResult.Yes))
                {
                    // Maps the pending-change kind to its edit mode. A non-Absent value that
                    // matches none of the four kinds leaves the mode as None.
                    EditMode editMode = EditMode.None;
                    if (StateController.ModifyTopographyStatesController.Changes.Equals(Changes.SmoothingPresent))
                        editMode = EditMode.Smoothing;
                    else if (StateController.ModifyTopographyStatesController.Changes.Equals(Changes.InflationPresent))
                        editMode = EditMode.Inflation;
                    else if (StateController.ModifyTopographyStatesController.Changes.Equals(Changes.SculpturingPresent))
                        editMode = EditMode.Sculpturing;
                    else if (StateController.ModifyTopographyStatesController.Changes.Equals(Changes.MeshControlPresent))
                        editMode = EditMode.MeshControl;

                    // Snapshots the current topography element. A valid TopographySurface is
                    // preferred over a valid Toposolid, and if neither is valid the state is
                    // created with a null element.
                    ModifyTopographyEntities.TopoElementMT topoCashed = null;
                    if (ModifyTopographyEntities.TopoContainer.TopographySurface?.IsValidObject == true)
                        topoCashed = new ModifyTopographyEntities.TopographySurfaceMT(ModifyTopographyEntities.TopoContainer.TopographySurface);
                    else if (ModifyTopographyEntities.TopoContainer.Toposolid?.IsValidObject == true)
                        topoCashed = new ModifyTopographyEntities.ToposolidMT(ModifyTopographyEntities.TopoContainer.Toposolid);

                    var modifyTopographyState = new ModifyTopographyEntities.ModifyTopographyState(editMode, topoCashed);

                    StateController.ModifyTopographyStatesController.Add(modifyTopographyState);
                }

                // Reset on both answers so the same pending change does not trigger the dialog
                // again on the next mode switch.
                StateController.ModifyTopographyStatesController.Changes = Changes.Absent;
            }
        }

        /// <summary>
        /// Example: with CurrentEditMode Smoothing, a non-forced call with Smoothing toggles the
        /// mode to None, leaves every button unhighlighted and empties the panel area. The same
        /// call with forcedLoading true keeps Smoothing selected and re-highlights its button.
        /// </summary>
        public static void ChangeVisualForCurrentEditMode(EditMode newEditMode, bool forcedLoading = false)
        {
            if (!PluginSettings.ModifyTopographyCommandIsValid)
                return;

            // Runs before the mode changes, so the decision about pending changes is made while
            // the previous mode's panel is still on screen.
            CheckUnapplyedChanges();

            // Clears every highlight first, so after LoadPanel at most one mode button stays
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

            // These refreshes all read CurrentEditMode, so they must run only after the mode has
            // been settled above.
            ChangeVisualSelectionRegionSection();

            LoadEditModePanel();
            ChangeVisualUndoRedoControl();
            // Runs after the mode is final, so selection tracking survives only when the new mode
            // is MeshControl.
            UnsubscribeSelectionHunterAndUpdater();

            // Every switch turns off object picking and clears the preview flag, so a preview
            // started in the previous mode does not carry over. The request returned by raising
            // the UI handler is kept in PluginSettings.
            PickObjectManager.IsEnabled = false;
            PluginSettings.IsShowPreviewClicked = false;
            PluginSettings.ExternalEventRequest = UIHandler.Instance.Raise();
        }

        /// <summary>
        /// Следит за тем, выделить кнопку выбранного режима или снять выделение, если пользователь снова нажал на эту же вкладку.
        /// </summary>
        private static void LoadPanel(EditMode editMode)
        {
            // Highlights the button for the chosen mode and stores that mode. SelectionRegion and
            // any other value fall to default, which leaves CurrentEditMode unchanged even though
            // all highlights were just cleared.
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
                default:
                    break;
            }
        }

        /// <summary>
        /// Дизейблит все вкладки режимов редактирования.
        /// </summary>
        private static void DisableAllEditModeButtons()
        {
            if (!PluginSettings.ModifyTopographyCommandIsValid)
                return;

            // Background and border are both set to the window background, so an unselected button
            // blends into the window with no visible border.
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
        /// Изменяет визуальное отобаржение "приподнятия" кнопки для создания и удаления регионов селекции.
        /// </summary>
        private static void ChangeVisualSelectionRegionSection()
        {
            if (!PluginSettings.ModifyTopographyCommandIsValid)
                return;

            // The selection-region button is shown only when no edit mode is active and is
            // collapsed while any mode is open.
            if (CurrentEditMode.Equals(EditMode.None))
                PluginSettings.PrimaryWindow.btnEditRegion.Visibility = Visibility.Visible;
            else
                PluginSettings.PrimaryWindow.btnEditRegion.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Отписывает от обновлений на вкладке выделения точек и анло до следующего использования.
        /// </summary>
        public static void UnsubscribeSelectionHunterAndUpdater()
        {
            // MeshControl relies on the selection subscription and the updaters, so they are torn
            // down only for other modes, using the shared Document.
            if (!CurrentEditMode.Equals(EditMode.MeshControl))
            {
                SelectionHunterTab.Unsubscribe();
                UpdaterRegistryManager.DisableUpdaters(GlobalSettings.Document);
            }
        }

        /// <summary>
        /// Регулирует доступность кнопок Назад и Вперед, управляя историей изменений топографии.
        /// </summary>
        public static void ChangeVisualUndoRedoControl()
        {
            if (!PluginSettings.ModifyTopographyCommandIsValid)
                return;

            // With no active mode, each button is enabled only when its state stack is not empty.
            // Disabled buttons are dimmed to opacity 0.35 and enabled buttons use full opacity 1.
            if (CurrentEditMode.Equals(EditMode.None))
            {
                if (!StateController.ModifyTopographyStatesController.UndoStates.Any())
                {
                    PluginSettings.PrimaryWindow.undoRedoControl.undoControl.IsEnabled = false;
                    PluginSettings.PrimaryWindow.undoRedoControl.undoControl.Opacity = 0.35;
                }
                else
                {
                    PluginSettings.PrimaryWindow.undoRedoControl.undoControl.IsEnabled = true;
                    PluginSettings.PrimaryWindow.undoRedoControl.undoControl.Opacity = 1;
                }

                if (!StateController.ModifyTopographyStatesController.RedoStates.Any())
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
                // While any edit mode is open, both history buttons stay disabled and dimmed, so
                // the history cannot change under an unfinished edit.
                PluginSettings.PrimaryWindow.undoRedoControl.undoControl.IsEnabled = false;
                PluginSettings.PrimaryWindow.undoRedoControl.redoControl.IsEnabled = false;
                PluginSettings.PrimaryWindow.undoRedoControl.undoControl.Opacity = 0.35;
                PluginSettings.PrimaryWindow.undoRedoControl.redoControl.Opacity = 0.35;
            }
        }

        /// <summary>
        /// Загружает блок отвечающий за панель с режимом редактирования: кнопка предпросмотра и 
        /// настройка с слайдерами для редактирования, также отображает кнопки результирующих действий. 
        /// </summary>
        private static void LoadEditModePanel()
        {
            if (!PluginSettings.ModifyTopographyCommandIsValid)
                return;

            // The area is cleared before adding, because the same panel instances are reused and
            // WPF rejects a child element that already has a parent.
            PluginSettings.PrimaryWindow.stackPanelEditModePanel.Children.Clear();

            if (CurrentEditMode.Equals(EditMode.None))
            {
                PluginSettings.PrimaryWindow.stackPanelEditModePanel.Children.Clear();
                // Without a mode there is nothing to apply, so the apply section is hidden.
                PluginSettings.PrimaryWindow.stackPanelApplyChanges.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (CurrentEditMode.Equals(EditMode.Smoothing))
                {
                    var smoothingEditPanel =
                        EditModePanels.FirstOrDefault(x => x.Item1.Equals(EditMode.Smoothing)).Item2 as SmoothingEditPanel;
                    smoothingEditPanel.btnShowPreview.IsEnabled = true;
                    PluginSettings.PrimaryWindow.stackPanelEditModePanel.Children.Add(smoothingEditPanel);
                    PluginSettings.PrimaryWindow.stackPanelApplyChanges.Visibility = Visibility.Visible;
                    PluginSettings.PrimaryWindow.stackPanelApplyChanges.IsEnabled = true;
                }
                else if (CurrentEditMode.Equals(EditMode.Inflation))
                {
                    var inflationEditPanel =
                        EditModePanels.FirstOrDefault(x => x.Item1.Equals(EditMode.Inflation)).Item2 as InflationEditPanel;
                    // Preview is allowed only when the inflation slider is not zero. For example,
                    // a slider value of 0 disables the button and 0.5 enables it.
                    inflationEditPanel.btnShowPreview.IsEnabled = !inflationEditPanel.sliderInflationDegree.Value.Equals(0) ? true : false;
                    PluginSettings.PrimaryWindow.stackPanelEditModePanel.Children.Add(inflationEditPanel);
                    PluginSettings.PrimaryWindow.stackPanelApplyChanges.Visibility = Visibility.Visible;
                    PluginSettings.PrimaryWindow.stackPanelApplyChanges.IsEnabled = true;
                }
                else if (CurrentEditMode.Equals(EditMode.MeshControl))
                {
                    // With no grid region set, the editable mesh panel is shown. Once a region
                    // exists, the disabled placeholder is shown instead and the apply section is
                    // hidden and disabled.
                    if (EditingSettings.GridSettings.Region is null)
                    {
                        var meshControlEditPanel =
                            EditModePanels.FirstOrDefault(x => x.Item1.Equals(EditMode.MeshControl)).Item2 as MeshControlEditPanel;
                        meshControlEditPanel.btnShowPreview.IsEnabled = true;
                        PluginSettings.PrimaryWindow.stackPanelEditModePanel.Children.Add(meshControlEditPanel);
                        PluginSettings.PrimaryWindow.stackPanelApplyChanges.Visibility = Visibility.Visible;
                        PluginSettings.PrimaryWindow.stackPanelApplyChanges.IsEnabled = true;
                    }
                    else
                    {
                        var meshControlEditPanelDisabled =
                            EditModePanels.FirstOrDefault(x => x.Item1.Equals(EditMode.None)).Item2 as MeshControlEditPanelDisabled;
                        PluginSettings.PrimaryWindow.stackPanelEditModePanel.Children.Add(meshControlEditPanelDisabled);
                        PluginSettings.PrimaryWindow.stackPanelApplyChanges.Visibility = Visibility.Collapsed;
                        PluginSettings.PrimaryWindow.stackPanelApplyChanges.IsEnabled = false;
                    }
                }
                else if (CurrentEditMode.Equals(EditMode.Sculpturing))
                {
                    // Sculpturing shows its panel but hides and disables the apply section, and
                    // its preview button is left unchanged.
                    var sculpturingEditPanel =
                        EditModePanels.FirstOrDefault(x => x.Item1.Equals(EditMode.Sculpturing)).Item2 as SculpturingEditPanel;
                    PluginSettings.PrimaryWindow.stackPanelEditModePanel.Children.Add(sculpturingEditPanel);
                    PluginSettings.PrimaryWindow.stackPanelApplyChanges.Visibility = Visibility.Collapsed;
                    PluginSettings.PrimaryWindow.stackPanelApplyChanges.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Управляет доступностью элементов настройки грида (шаг и поворот) на вкладке MeshControl.
        /// </summary>
        public static void GridControlsAvailability(bool isEnabled)
        {
            // The grid step box, the rotation slider and the rotation box always switch on and off
            // together. Unlike the other window methods, this one does not check
            // ModifyTopographyCommandIsValid first.
            PluginSettings.PrimaryWindow.gridStepTextBox.IsEnabled = isEnabled;
            PluginSettings.PrimaryWindow.gridRotationSlider.IsEnabled = isEnabled;
            PluginSettings.PrimaryWindow.gridRotationTextBox.IsEnabled = isEnabled;
        }

    }
}

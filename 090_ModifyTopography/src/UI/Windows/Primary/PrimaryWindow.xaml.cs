/*
 * Code-behind for the plugin's main editing window. It links the grid step and rotation inputs,
 * the selection region buttons, the edit mode buttons and the Apply/OK/Cancel actions to shared
 * static state in EditingSettings, PluginSettings and the manager classes. Input handlers parse
 * and clamp each value and write it into EditingSettings.GridSettings. GridBuilder then rebuilds
 * the grid, except while selection region mode is active. Model work is not done here: it is
 * requested by raising external event handlers, and each request is stored in
 * PluginSettings.ExternalEventRequest.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using ModifyTopography.Builders;
using ModifyTopography.Common;
using ModifyTopography.Common.Entities;
using ModifyTopography.Common.Entities.ModifyTopographyEntities;
using ModifyTopography.Common.Entities.StateController;
using ModifyTopography.Common.Settings;
using ModifyTopography.EditModes;
using ModifyTopography.EditModes.MeshControlEditMode;
using ModifyTopography.Extensions;
using ModifyTopography.Handlers.ExternalEvents.ApplicationHandlers;
using ModifyTopography.Handlers.ExternalEvents.EditModeHandlers;
using ModifyTopography.Selection;
using ModifyTopography.SelectionRegion;
using ModifyTopography.UI.Controls.EditModeButtons;
using ModifyTopography.UI.Controls.UndoRedoControls;
using ModifyTopography.UI.EditModePanels;
using ModifyTopography.UI.Tools;
using ModifyTopography.Updaters;
using ModifyTopography.Visual;
using MultiLan;
using UnitsConverter = ModifyTopography.Others.UnitsConverter;
using WindowTools = ModifyTopography.UI.Tools.WindowTools;

namespace ModifyTopography.UI.Windows.Primary
{
    /// <summary>
    /// Interaction logic for PrimaryWindow.xaml
    /// </summary>
    public partial class PrimaryWindow
    {
        /// <summary>
        /// Grid inputs, edit mode buttons and panels, collected once in the constructor.
        /// </summary>
        public List<FrameworkElement> Controls = new();
        /// <summary>
        /// Reference to the invert-region checkbox that belongs to the selection region panel. It
        /// is taken in the constructor and read when defaults are reset and when changes are
        /// applied.
        /// </summary>
        public CheckBox checkBoxInvertRegion = null;

        public PrimaryWindow()
        {
            InitializeComponent();
            Title = MLService.Translate("txNameModifyTopography");
            SetIcon();
            // The panels must exist before the next line looks one up. If no SelectionRegion panel
            // is registered, that lookup ends in a NullReferenceException.
            EditModeManager.CreateEditModelPanels();
            checkBoxInvertRegion = (EditModeManager.EditModePanels.FirstOrDefault(x => x.Item1.Equals(EditMode.SelectionRegion)).Item2 as SelectionRegionPanel).checkBoxInvertRegion;
            // Runs after the checkbox reference is set, because it writes
            // checkBoxInvertRegion.IsChecked.
            SetDefaultGridDataInWindow();
            Controls.Add(gridStepTextBox);
            Controls.Add(gridRotationSlider);
            Controls.Add(gridRotationTextBox);
            Controls.Add(btnSkipSelectedRegion);
            Controls.Add(smoothingModeButton);
            Controls.Add(inflationModeButton);
            Controls.Add(meshControlModeButton);
            Controls.Add(sculpturingModeButton);
            Controls.Add(stackPanelEditModePanel);
            Controls.Add(stackPanelApplyChanges);
            Controls.Add(stackPanelUndoRedoControl);
            // Positions the window against the host application and opens it with Show rather than
            // ShowDialog. The constructor therefore returns while the window stays open.
            WindowTools.SetStartupLocation(GlobalSettings.UIapplication, this);
            Show();
        }

        private void SetIcon()
        {
            // Set icon of primary window from plugin DLL resources
            Icon = ResourceConfigurator.Icon;

            // If the icon is empty, try set icon from package source
            if (Icon == null)
            {
                // The pack URI is built from the executing assembly's name. If the resource is
                // missing, the exception is swallowed and Icon stays null.
                try
                {
                    var assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                    Icon = new BitmapImage(new System.Uri($"pack://application:,,,/{assemblyName};component/Resources/environment.ico"));
                }
                catch
                {
                    // ignored
                }
            }
        }

        /// <summary>
        /// Resets the grid inputs from EditingSettings and clears the invert-region checkbox.
        /// </summary>
        public void SetDefaultGridDataInWindow()
        {
            // GridSize is kept in internal units, so it is converted before display.
            gridStepTextBox.Text = UnitsConverter.FormatingWithConvert(GlobalSettings.Document, EditingSettings.GridSettings.GridSize);
            // A rotation of -1 becomes 0. Any other stored value goes through ToDegrees and is
            // rounded; for example, 0.5236 becomes 30. The setting is overwritten with that degree
            // value.
            EditingSettings.GridSettings.Rotation = EditingSettings.GridSettings.Rotation.Equals(-1) ? 0 : Math.Round(EditingSettings.GridSettings.Rotation.ToDegrees());
            // The cast only drops the fraction that the rounding above has already removed.
            gridRotationSlider.Value = (int)EditingSettings.GridSettings.Rotation;
            checkBoxInvertRegion.IsChecked = false;
        }

        /// <summary>
        /// Closing is cancelled unless PrimaryWindowSettings.AllowClosingWindow is set. Otherwise
        /// the window tears down the plugin state before the closing handler is raised.
        /// </summary>
        private void primaryWindow_Closing(object sender, CancelEventArgs args)
        {
            if (!PrimaryWindowSettings.AllowClosingWindow)
            {
                args.Cancel = true;
            }
            else
            {
                WindowTools.SendAltF7();
                // Exceptions from the shortcut call are ignored, so the teardown below still runs.
                try { ShortcutManager.ShortcutOrganiserNS.ShortcutOrganiser.SendCancelEditModeShortCut(); } catch { }

                SelectionUIOptionsManager.Reset();
                // Updaters are disabled and the window reference is cleared before the closing
                // external event is raised.
                UpdaterRegistryManager.DisableUpdaters(GlobalSettings.Document);
                PluginSettings.PrimaryWindow = null;
                PickObjectManager.IsEnabled = false;

                PluginSettings.ExternalEventRequest = ClosingCommandHandler.Instance.Raise();

                try
                {
                    // The view navigation state is saved last. Any failure is swallowed so that
                    // closing still completes.
                    PluginSettings.ViewNavigator = new ViewNavigator();
                    PluginSettings.ViewNavigator.Save(GlobalSettings.UIdocument);
                }
                catch { }
            }
        }

        /// <summary>
        /// Each time the pointer leaves the window, focus is passed on through
        /// WindowTools.SetFocusToRevit.
        /// </summary>
        private void primaryWindow_MouseLeave(object sender, MouseEventArgs args) => WindowTools.SetFocusToRevit();

        private void primaryWindow_MouseEnter(object sender, MouseEventArgs args)
        {
            gridRotationTextBox_Update();
        }

        /// <summary>
        /// Normalizes the rotation text, then clears both logical focus (in the grid step box's
        /// focus scope) and keyboard focus.
        /// </summary>
        private void primaryWindow_Deactivated(object sender, System.EventArgs args)
        {
            gridRotationTextBox_Update();
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(gridStepTextBox), null);
            Keyboard.ClearFocus();
        }

        private void primaryWindow_KeyDown(object sender, KeyEventArgs args)
        {
            if (args.Key.Equals(Key.Escape))
            {
                // Escape leaves the current edit mode. It does nothing when no mode is active or
                // when selection region mode is running. The window is disabled during the switch
                // so it takes no input.
                if (!EditModeManager.CurrentEditMode.Equals(EditMode.None) && !PluginSettings.IsSelectionRegionModeActive)
                {
                    IsEnabled = false;
                    EditModeManager.ChangeVisualForCurrentEditMode(EditMode.None, false);
                    IsEnabled = true;
                }
            }
            else if (args.Key.Equals(Key.Enter))
                txbGridStep_Update();
        }

        /// <summary>
        /// While the box is being edited, it shows a plain converted number without the unit
        /// formatting.
        /// </summary>
        private void txbGridStep_GotFocus(object sender, RoutedEventArgs args)
        {
            if (gridStepTextBox is null) return;

            double value = 0;
            // Commas are turned into dots before parsing. A failed parse leaves value at 0.
            PluginSettings.clOldConnector.TryParse(gridStepTextBox.Text.Replace(",", "."), PluginSettings.Units, InternalUnitType.Length, ref value);
            var showingValue = PluginSettings.clOldConnector.ConvertFromInternalUnits(GlobalSettings.Document, value, InternalUnitType.Length);

            // ToString can produce a culture comma, so it is replaced again. This keeps the text
            // acceptable to the dot-only input filter.
            gridStepTextBox.Text = showingValue.ToString().Replace(",", ".");

            // Moves the caret to the end without selecting anything.
            gridStepTextBox.SelectionStart = gridStepTextBox.Text.Length;
            gridStepTextBox.SelectionLength = 0;
        }

        private void txbGridStep_LostFocus(object sender, RoutedEventArgs args) => txbGridStep_Update();

        /// <summary>
        /// Parses, clamps, validates and stores the grid step, then rebuilds the grid.
        /// </summary>
        private void txbGridStep_Update()
        {
            if (PluginSettings.clOldConnector is null) return;

            double gridValue = 0;

            var convertingResult = PluginSettings.clOldConnector.TryParse(gridStepTextBox.Text.Replace(",", "."), PluginSettings.Units, InternalUnitType.Length, ref gridValue);
            // Text that cannot be parsed falls back to the maximum, not the minimum. With a
            // maximum of 10, both "abc" and 25 become 10.
            if (convertingResult is false)
                gridValue = EditingSettings.GridSettings.MaximumGridSize;
            else if (gridValue > EditingSettings.GridSettings.MaximumGridSize)
                gridValue = EditingSettings.GridSettings.MaximumGridSize;
            else if (gridValue < EditingSettings.GridSettings.MinimunGridSize)
                gridValue = EditingSettings.GridSettings.MinimunGridSize;

            // In mesh control mode with no region, a cell larger than the mesh density (both
            // rounded with Round) is rejected. A dialog is shown and the current GridSize is kept.
            if (PluginSettings.IsMeshControlModeActive && EditingSettings.GridSettings.Region is null && gridValue.Round() > EditingSettings.MeshControlSettings.MeshDensity.Round())
            {
                var taskDialog = new Autodesk.Revit.UI.TaskDialog(PluginSettings.DialogTitle)
                {
                    MainContent = MLService.Translate("msgCellSizeCannotBeGreaterThanMeshDensity"),
                    CommonButtons = Autodesk.Revit.UI.TaskDialogCommonButtons.Ok,
                    MainIcon = Autodesk.Revit.UI.TaskDialogIcon.TaskDialogIconInformation
                };
                taskDialog.Show();
                gridValue = EditingSettings.GridSettings.GridSize;
            }

            // Converts to display units, formats, and converts back. The stored GridSize then
            // matches the value the user sees.
            var showingValue = PluginSettings.clOldConnector.ConvertFromInternalUnits(GlobalSettings.Document, gridValue, InternalUnitType.Length);

            gridStepTextBox.Text = UnitsConverter.Formating(GlobalSettings.Document, showingValue);

            gridStepTextBox.SelectionStart = gridStepTextBox.Text.Length;
            gridStepTextBox.SelectionLength = 0;

            EditingSettings.GridSettings.GridSize = PluginSettings.clOldConnector.ConvertToInternalUnits(GlobalSettings.Document, showingValue, InternalUnitType.Length);

            // Grid rebuilding is skipped during selection region mode. After a rebuild, the mesh
            // control preview button is enabled again.
            if (!PluginSettings.IsSelectionRegionModeActive)
            {
                GridBuilder.CreateGrid();
                updateShowPreviewButtons();
            }
        }

        private void txbGridStep_PreviewTextInput(object sender, TextCompositionEventArgs args)
        {
            if (gridStepTextBox is null) return;

            // Only digits and dots pass. Any other character is blocked, and spaces are stripped
            // from the current text.
            var regex = new Regex("[^0-9.]");
            args.Handled = regex.IsMatch(args.Text);

            if (args.Handled)
            {
                var textBox = (TextBox)sender;
                textBox.Text = textBox.Text.Trim().Replace(" ", string.Empty);
            }
        }

        private void txbGridStep_MouseDoubleClick(object sender, MouseButtonEventArgs args)
        {
            (sender as TextBox).SelectAll();
        }

        /// <summary>
        /// Mirrors the slider into the text box and stores the angle in radians. The absolute value
        /// is used, so a slider value of -30 is stored as the radian value of 30 degrees.
        /// </summary>
        private void gridRotationSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> args)
        {
            // Guards against events raised during InitializeComponent, before both controls exist.
            if (gridRotationTextBox is null || gridRotationSlider is null) return;

            gridRotationTextBox.Text = gridRotationSlider.Value.ToString();

            gridRotationTextBox.SelectionLength = 0;
            gridRotationTextBox.SelectionStart = gridRotationTextBox.Text.Length;
            EditingSettings.GridSettings.Rotation = Math.Abs(gridRotationSlider.Value).ToRadians();

            if (!PluginSettings.IsSelectionRegionModeActive)
            {
                // Rebuilds the grid with CreateGrid(false), unlike the grid step path, which calls
                // CreateGrid() with no argument.
                GridBuilder.CreateGrid(false);
                updateShowPreviewButtons();
            }
        }

        private void gridRotationTextBox_LostFocus(object sender, RoutedEventArgs args)
        {
            gridRotationTextBox_Update();
        }

        private void gridRotationTextBox_MouseLeave(object sender, MouseEventArgs args)
        {
            gridRotationTextBox_Update();
        }

        /// <summary>
        /// Pushes typed text into the slider, which in turn rewrites the text and the stored
        /// rotation.
        /// </summary>
        private void gridRotationTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (gridRotationTextBox is null) return;

            // Setting Text here raises TextChanged again. On that second pass there are no spaces
            // left, so the text does not change.
            gridRotationTextBox.Text = gridRotationTextBox.Text.Replace(" ", string.Empty);

            // Empty or non-numeric text fails int.Parse. The exception is ignored and the slider
            // keeps its value.
            try { gridRotationSlider.Value = int.Parse(gridRotationTextBox.Text); } catch { }
        }

        private void gridRotationTextBox_PreviewTextInput(object sender, TextCompositionEventArgs args)
        {
            if (gridRotationTextBox is null) return;

            // Only digits are allowed, so minus signs and decimal angles cannot be typed here.
            var regex = new Regex("[^0-9]");
            args.Handled = regex.IsMatch(args.Text);

            if (args.Handled)
            {
                var textBox = (TextBox)sender;
                textBox.Text = textBox.Text.Trim().Replace(" ", string.Empty);
            }
        }

        private void gridRotationTextBox_Update()
        {
            if (gridRotationTextBox is null) return;

            // Empty text and "00" are both normalized to "0".
            if (string.IsNullOrEmpty(gridRotationTextBox.Text) || gridRotationTextBox.Text.Equals("00"))
                gridRotationTextBox.Text = "0";
        }
        #region Selection region

        /// <summary>
        /// Sends the user back to drawing the region. The provider flags are reset to not-confirmed
        /// and not-exiting, the window switches to idle mode, picking is disabled, and the drawing
        /// handler is raised.
        /// </summary>
        private void btnEditRegion_Click(object sender, RoutedEventArgs args)
        {
            SelectionRegionPanel.EditSketchActive = false;

            VelveRa.SelectionRegionProviderNS.SelectionProvider.ExitSelectionRegion = false;
            VelveRa.SelectionRegionProviderNS.SelectionProvider.SelectionConfirmedByUser = false;

            // Update visibility of controls for Selection region
            PluginSettings.IsSelectionRegionModeActive = false;
            SelectionRegionManager.SelectionModeWindowUpdate(isIdleMode: true);

            PickObjectManager.IsEnabled = false;

            PluginSettings.ExternalEventRequest = DrawSelectionRegionHandler.Instance.Raise();
        }
        /// <summary>
        /// Confirms the drawn region. Both provider flags are set so the selection session ends,
        /// then the grid is rebuilt with CreateGrid(true) and picking is closed.
        /// </summary>
        private void btnApplySelectionRegion_Click(object sender, RoutedEventArgs args)
        {
            // Update visibility of controls for Selection region
            SelectionRegionPanel.EditSketchActive = false;
            PluginSettings.IsSelectionRegionModeActive = false;

            VelveRa.SelectionRegionProviderNS.SelectionProvider.SelectionConfirmedByUser = true;
            VelveRa.SelectionRegionProviderNS.SelectionProvider.ExitSelectionRegion = true;

            SelectionRegionManager.SelectionModeWindowUpdate(isIdleMode: false);

            GridBuilder.CreateGrid(true);
            PickObjectManager.Close();
        }

        /// <summary>
        /// Drops any selection region and returns to whole-surface editing.
        /// </summary>
        private void btnSkipSelectedRegion_Click(object sender, RoutedEventArgs args)
        {
            // Update visibility of controls for Selection region
            SelectionRegionManager.SelectionModeWindowUpdate(isIdleMode: false);
            checkBoxInvertRegion.IsChecked = false;

            // Initial parameters without selection region
            EditingSettings.GridSettings.Region = null;
            EditingSettings.GridSettings.RegionExtrusion = null;
            EditingSettings.GridSettings.InvertRegion = false;

            // States of completion region selection
            VelveRa.SelectionRegionProviderNS.SelectionProvider.ExitSelectionRegion = false;
            VelveRa.SelectionRegionProviderNS.SelectionProvider.SelectionConfirmedByUser = false;
            PluginSettings.IsSelectionRegionModeActive = false;

            SelectionRegionPanel.EditSketchActive = false;

            // Marks the grid as updated before it is rebuilt with CreateGrid(true).
            GridBuilder.IsGridUpdated = true;
            GridBuilder.CreateGrid(true);
        }

        #endregion

        /// <summary>
        /// Maps the clicked button's type to an EditMode. A sender of any other type leaves None,
        /// which exits the current mode.
        /// </summary>
        private void changeEditMode(object sender, RoutedEventArgs args)
        {
            var senderName = EditMode.None;

            switch (sender)
            {
                case SmoothingModeButton _:
                    senderName = EditMode.Smoothing;
                    break;
                case InflationModeButton _:
                    senderName = EditMode.Inflation;
                    break;
                case MeshControlModeButton _:
                    senderName = EditMode.MeshControl;
                    break;
                case SculpturingModeButton _:
                    senderName = EditMode.Sculpturing;
                    break;
            }

            IsEnabled = false;
            // The boundary points option is shown only in mesh control mode, when RevitVersion is
            // 2024 or later and a valid Toposolid is loaded.
            boundaryPointsCheckBox.Visibility = senderName.Equals(EditMode.MeshControl) && PluginSettings.RevitVersion >= 2024 && TopoContainer.Toposolid?.IsValidObject == true ? Visibility.Visible : Visibility.Collapsed;
            EditModeManager.ChangeVisualForCurrentEditMode(senderName, false);
            IsEnabled = true;
        }
        private void updateShowPreviewButtons()
        {
            // If no mesh control panel is registered, the pattern match fails and this is a no-op.
            if (EditModeManager.EditModePanels.FirstOrDefault(x => x.Item1.Equals(EditMode.MeshControl)).Item2 is MeshControlEditPanel panel)
                panel.btnShowPreview.IsEnabled = true;
        }

        /// <summary>
        /// With no preview shown, starts the current mode's operation. With a preview shown,
        /// commits it.
        /// </summary>
        private void btnApplyChanges_Click(object sender, RoutedEventArgs args)
        {
            // Save value InvertRegion in GridSettings
            try { EditingSettings.GridSettings.InvertRegion = checkBoxInvertRegion.IsChecked.Value; } catch { }

            if (!EditingSettings.MeshControlSettings.IsShowPreviewClicked)
            {
                // Only Smoothing, Inflation and MeshControl start an operation here. Sculpturing
                // and None do nothing.
                if (EditModeManager.CurrentEditMode.Equals(EditMode.Smoothing))
                {
                    var panel = EditModeManager.EditModePanels.FirstOrDefault(x => x.Item1.Equals(EditMode.Smoothing)).Item2 as SmoothingEditPanel;
                    panel.StartSmoothingEditMode();
                }
                else if (EditModeManager.CurrentEditMode.Equals(EditMode.Inflation))
                {
                    var panel = EditModeManager.EditModePanels.FirstOrDefault(x => x.Item1.Equals(EditMode.Inflation)).Item2 as InflationEditPanel;
                    panel.StartInflationEditMode();
                }
                else if (EditModeManager.CurrentEditMode.Equals(EditMode.MeshControl))
                {
                    var panel = EditModeManager.EditModePanels.FirstOrDefault(x => x.Item1.Equals(EditMode.MeshControl)).Item2 as MeshControlEditPanel;
                    panel.StartMeshControlEditMode();
                }
            }
            else
            {
                // Disables the Apply controls and sets the state controller to absorb the changes.
                stackPanelApplyChanges.IsEnabled = false;

                ModifyTopographyStatesController.Changes = Changes.Absent;
                ModifyTopographyStatesController.StateOfChanges = StateOfChanges.AssimilateChanges;

                PickObjectManager.IsEnabled = false;

                if (PluginSettings.IsMeshControlModeActive)
                {
                    TopoElementMT modifyTopography = null;
                    // TopographySurface is tried before Toposolid. If neither is valid, the
                    // recorded state wraps null.
                    if (TopoContainer.TopographySurface?.IsValidObject == true)
                        modifyTopography = new TopographySurfaceMT(TopoContainer.TopographySurface);
                    else if (TopoContainer.Toposolid?.IsValidObject == true)
                        modifyTopography = new ToposolidMT(TopoContainer.Toposolid);
                    var stateMeshControl = new ModifyTopographyState(EditMode.MeshControl, modifyTopography);
                    ModifyTopographyStatesController.Add(stateMeshControl);
                }

                // Leaves edit mode with the window disabled, the same way Escape does.
                IsEnabled = false;
                EditModeManager.ChangeVisualForCurrentEditMode(EditMode.None, false);
                IsEnabled = true;
            }
        }

        private void boundaryPointsCheckBox_Checked(object sender, RoutedEventArgs args)
        {
            // Stores the checkbox value. A sketch mesh rebuild is requested only while mesh
            // control mode is active.
            EditingSettings.MeshControlSettings.BoundaryPoints = boundaryPointsCheckBox.IsChecked.Value;

            if (PluginSettings.IsMeshControlModeActive)
            {
                RebuildSketchMeshHandler.PerformRebuild = true;
                PluginSettings.ExternalEventRequest = RebuildSketchMeshHandler.Instance.Raise();
            }
        }

        /// <summary>
        /// Marks the command as successful and checks for unapplied changes before Close. Close
        /// runs the Closing handler, which can still cancel.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs args)
        {
            PluginSettings.SuccessfulCompletionCommand = true;
            IsEnabled = false;
            EditModeManager.CheckUnapplyedChanges();
            Close();
        }

        /// <summary>
        /// Same as OK, but the command is marked unsuccessful and unapplied changes are not
        /// checked.
        /// </summary>
        private void CanelButton_Click(object sender, RoutedEventArgs args)
        {
            PluginSettings.SuccessfulCompletionCommand = false;
            IsEnabled = false;
            Close();
        }
    }
}

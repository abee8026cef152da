/*
 * Code-behind for the mesh control panel: a mesh density typed in display units is parsed into
 * internal units, clamped between the grid size and MaximumMeshDensity, written back formatted,
 * and stored in EditingSettings.MeshControlSettings.MeshDensity. The density is committed on mouse
 * leave or Enter, and while mesh control mode is active a changed density raises
 * RebuildSketchMeshHandler. The preview button unsubscribes selection tracking, disables the
 * primary window and pick loop, and raises MeshControlLoftCreationHandler.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.Revit.DB;
using ModifyTopography.Common;
using ModifyTopography.Common.Settings;
using ModifyTopography.EditModes.MeshControlEditMode;
using ModifyTopography.Extensions;
using ModifyTopography.Others;
using ModifyTopography.Selection;
using ModifyTopography.UI.Tools;
using TaskDialog = Autodesk.Revit.UI.TaskDialog;
using TaskDialogCommonButtons = Autodesk.Revit.UI.TaskDialogCommonButtons;
using TaskDialogIcon = Autodesk.Revit.UI.TaskDialogIcon;

namespace ModifyTopography.UI.EditModePanels
{
    public partial class MeshControlEditPanel : UserControl
    {
        public MeshControlEditPanel()
        {
            InitializeComponent();
            // Fills the box from the stored density, then runs the same clamp-and-format pass that
            // a user edit gets.
            SetDefaultSketchGridDataInWindow();
        }

        private void btnShowPreview_Click(object sender, RoutedEventArgs args)
        {
            PluginSettings.IsShowPreviewClicked = true;
            StartMeshControlEditMode();
        }

        public void StartMeshControlEditMode()
        {
            SelectionHunterTab.Unsubscribe();
            PluginSettings.PrimaryWindow.IsEnabled = false;
            PickObjectManager.IsEnabled = false;
            PluginSettings.ExternalEventRequest = MeshControlLoftCreationHandler.Instance.Raise();
        }

        public void SetDefaultSketchGridDataInWindow()
        {
            txbMeshDensity.Text = UnitsConverter.FormatingWithConvert(GlobalSettings.Document, EditingSettings.MeshControlSettings.MeshDensity);
            txbMeshDensity_Update();
        }

        private void followInitialShapeCheckBox_Checked(object sender, RoutedEventArgs args)
            => EditingSettings.MeshControlSettings.FollowInitialShape = followInitialShapeCheckBox.IsChecked.Value;

        private void txbMeshDensity_GotFocus(object sender, RoutedEventArgs args)
        {
            if (txbMeshDensity is null) return;

            double value = 0;
            // Commas become dots before parsing, so either decimal separator is accepted; the
            // value is parsed to internal units and converted straight back, leaving the box in
            // display units formatted by Formating.
            PluginSettings.clOldConnector.TryParse(txbMeshDensity.Text.Replace(",", "."), PluginSettings.Units, InternalUnitType.distance, ref value);
            double newValue = PluginSettings.clOldConnector.ConvertFromInternalUnits(GlobalSettings.Document, value, InternalUnitType.distance);
            txbMeshDensity.Text = UnitsConverter.Formating(GlobalSettings.Document, newValue);
            txbMeshDensity.SelectionStart = txbMeshDensity.Text.Length;
            txbMeshDensity.SelectionLength = 0;
        }

        private void txbMeshDensity_LostFocus(object sender, RoutedEventArgs args)
        {

        }

        private void txbMeshDensity_MouseLeave(object sender, MouseEventArgs args)
        {
            txbMeshDensity_Update();
        }

        /// <summary>
        /// Clamping rules, in internal units: unparsable text or a value above MaximumMeshDensity
        /// becomes MaximumMeshDensity, and a value below GridSettings.GridSize becomes GridSize.
        /// Example with a grid size of 2 and a maximum of 50: 0.5 becomes 2, 80 becomes 50, and
        /// "1.2.3" becomes 50.
        /// </summary>
        void txbMeshDensity_Update()
        {
            double value = 0;
            bool canParse = PluginSettings.clOldConnector.TryParse(txbMeshDensity.Text.Replace(",", "."), PluginSettings.Units, InternalUnitType.distance, ref value);

            if (!canParse)
                value = EditingSettings.MeshControlSettings.MaximumMeshDensity;
            else if (value > EditingSettings.MeshControlSettings.MaximumMeshDensity)
                value = EditingSettings.MeshControlSettings.MaximumMeshDensity;
            else if (value < EditingSettings.GridSettings.GridSize)
                value = EditingSettings.GridSettings.GridSize;

            // With the mode active and no region set, a rounded density below the rounded grid
            // size shows a message and restores the stored density. Values that passed the clamps
            // above are already at least GridSize, so this mainly catches a MaximumMeshDensity
            // smaller than the grid size.
            if (PluginSettings.IsMeshControlModeActive && EditingSettings.GridSettings.Region is null)
                if (value.Round() < EditingSettings.GridSettings.GridSize.Round())
                {
                    TaskDialog taskDialog = new(PluginSettings.DialogTitle)
                    {
                        MainContent = MLService.Translate("msgCellSizeCannotBeGreaterThanMeshDensity"),
                        CommonButtons = TaskDialogCommonButtons.Ok,
                        MainIcon = TaskDialogIcon.TaskDialogIconInformation
                    };
                    taskDialog.Show();
                    value = EditingSettings.MeshControlSettings.MeshDensity;
                }

            double newValue = PluginSettings.clOldConnector.ConvertFromInternalUnits(GlobalSettings.Document, value, InternalUnitType.distance);
            txbMeshDensity.Text = UnitsConverter.Formating(GlobalSettings.Document, newValue);
            txbMeshDensity.SelectionStart = txbMeshDensity.Text.Length;
            txbMeshDensity.SelectionLength = 0;

            // The stored density is the clamped value converted out of and back into internal
            // units, not a parse of the formatted text.
            EditingSettings.MeshControlSettings.MeshDensity = PluginSettings.clOldConnector.ConvertToInternalUnits(GlobalSettings.Document, newValue, InternalUnitType.distance);

            if (PluginSettings.IsMeshControlModeActive)
            {
                // Skips the rebuild when the density equals MeshControl.PreviousMeshDensity; while
                // that is -1 the comparison is skipped and a rebuild is always requested.
                if (!MeshControl.PreviousMeshDensity.Equals(-1))
                    if (EditingSettings.MeshControlSettings.MeshDensity.Equals(MeshControl.PreviousMeshDensity)) return;

                btnShowPreview.IsEnabled = true;
                PluginSettings.ExternalEventRequest = RebuildSketchMeshHandler.Instance.Raise();
            }
        }

        void txbMeshDensity_PreviewTextInput(object sender, TextCompositionEventArgs args)
        {
            if (txbMeshDensity is null) return;

            // Rejects typed text containing anything but digits or dots, so commas and minus signs
            // cannot be typed; several dots can still get through and are then treated as
            // unparsable. A rejected keystroke also strips spaces from the current text.
            Regex regexNumberValidation = new("[^0-9.]");
            args.Handled = regexNumberValidation.IsMatch(args.Text);

            if (args.Handled)
            {
                TextBox textBox = (TextBox)sender;
                textBox.Text = textBox.Text.Trim().Replace(" ", string.Empty);
            }
        }

        void txbMeshDensity_MouseDoubleClick(object sender, MouseButtonEventArgs args)
        {
            (sender as TextBox).SelectAll();
        }

        void txbMeshDensity_KeyDown(object sender, KeyEventArgs args)
        {
            // Enter commits the value the same way mouse leave does.
            if (args.Key.Equals(Key.Return))
                txbMeshDensity_Update();
        }
    }
}

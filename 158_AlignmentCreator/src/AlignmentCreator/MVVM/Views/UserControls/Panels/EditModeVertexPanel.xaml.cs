/*
 * Code-behind for a vertex editing panel with three length boxes: vertical arc radius, elevation
 * and station. The constructor fills the boxes with zeros, then makes an
 * EditModeVertexPanelViewModel the DataContext. On losing focus, a box's text is parsed and
 * rewritten in display format. The value is then sent to the controller as VertexArcRadius,
 * VertexElevation or VertexStation. Elevation is typed relative to the view model's
 * SelectedElevationBase and stored absolute. Stations pass a range check and a duplicate-station
 * check, each of which can show a warning dialog and restore the controller's station. The Update
 * methods write controller values back into the boxes, subtracting the elevation base for display.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AlignmentCreator.Common.Modes.EditMode.Data.Profile;
using AlignmentCreator.Common.Modes.EditMode.Management;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.Enum;
using AlignmentCreator.MVVM.ViewModels.EditModeViewModels;
using AlignmentCreator.Others;
using AlignmentCreator.Properties;
using ComboBox = System.Windows.Controls.ComboBox;

namespace AlignmentCreator.MVVM.Views.UserControls.Panels;

/// <summary>
/// Interaction logic for EditModeVertexPanel.xaml
/// </summary>
public partial class EditModeVertexPanel : UserControl
{
    private Document _document;
    private EditMode _editMode;
    internal EditModeVertexPanelViewModel ViewModel;

    public EditModeVertexPanel(Document doc, EditMode editMode)
    {
        _document = doc;
        _editMode = editMode;
        InitializeComponent();
        SetDefaultData();
        ViewModel = new EditModeVertexPanelViewModel(doc, editMode);
        DataContext = ViewModel;
    }

    public void SetDefaultData()
    {
        // The same converted zero fills all three boxes.
        var r_ = AlignmentSetup.Connector.ConvertFromInternalUnits(_document, 0);
        VerticalArcRadiusTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(r_.ToString().Replace(',', '.'),
            AlignmentSetup.Units);
        ElevationTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(r_.ToString().Replace(',', '.'),
            AlignmentSetup.Units);
        StationTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(r_.ToString().Replace(',', '.'),
            AlignmentSetup.Units);
    }

    public void UpdateVerticalArcRadiusField(double value)
    {
        // Each Update method converts an internal length to display units and only replaces the
        // text when it differs.
        var valueInExternalUnits = AlignmentSetup.Connector.ConvertFromInternalUnits(_editMode.Document, value);
        var updatedText = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(valueInExternalUnits.ToString().Replace(',', '.'),
            AlignmentSetup.Units);
        if (!VerticalArcRadiusTextBox.Text.Equals(updatedText))
            VerticalArcRadiusTextBox.Text = updatedText;
    }

    public void UpdateStationField(double value)
    {
        var valueInExternalUnits = AlignmentSetup.Connector.ConvertFromInternalUnits(_editMode.Document, value);
        var updatedText = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(valueInExternalUnits.ToString().Replace(',', '.'),
            AlignmentSetup.Units);
        if (!StationTextBox.Text.Equals(updatedText))
            StationTextBox.Text = updatedText;
    }


    /// <summary>
    /// Clearing logical focus in the elevation box's focus scope and keyboard focus ends editing,
    /// which raises LostFocus on the box that had focus.
    /// </summary>
    private void VertexCP_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
    {
        FocusManager.SetFocusedElement(FocusManager.GetFocusScope(ElevationTextBox), null);
        Keyboard.ClearFocus();
    }

    /// <summary>
    /// Updates visible input parameter based on profile vertex type
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TextBoxNumbers_OnLostFocus(object sender, RoutedEventArgs e)
    {
        // The sender's Name picks the branch; a sender matching none of the three boxes keeps
        // result at 0.
        var sendertextb = sender as TextBox;
        double result = 0;
        
        if (sendertextb.Name.Equals(VerticalArcRadiusTextBox.Name))
        {
            var isSucessful = AlignmentSetup.Connector.TryParse(sendertextb.Text.Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length, ref result);
            if (!isSucessful)
            {
                WindowTools.BlinkError(VerticalArcRadiusTextBox);
                return;
            }

            // Only the radius is forced positive; elevation and station keep their sign, and a
            // negative station is rejected further down.
            if (result < 0)
                result = Math.Abs(result);
        }
        else if (sendertextb.Name.Equals(ElevationTextBox.Name))
        {
            var isSucessful = AlignmentSetup.Connector.TryParse(sendertextb.Text.Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length, ref result);
            if (!isSucessful)
            {
                WindowTools.BlinkError(ElevationTextBox);
                return;
            }
        }
        else if (sendertextb.Name.Equals(StationTextBox.Name))
        {
            var isSucessful = AlignmentSetup.Connector.TryParse(sendertextb.Text.Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length, ref result);
            if (!isSucessful)
            {
                WindowTools.BlinkError(StationTextBox);
                return;
            }
        }

        // After any successful parse, the box is rewritten in normalised display form with the
        // caret at the end.
        var resultInMeters = AlignmentSetup.Connector.ConvertFromInternalUnits(_document, result);
        sendertextb.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(resultInMeters.ToString().Replace(',', '.'), AlignmentSetup.Units);
        sendertextb.SelectionStart = sendertextb.Text.Length;
        sendertextb.SelectionLength = 0;
        if (sendertextb.Name.Equals(VerticalArcRadiusTextBox.Name))
        {
            _editMode._controller.VertexArcRadius = result;
        }
        else if (sendertextb.Name.Equals(ElevationTextBox.Name))
        {
            // Example: with a selected base elevation of 100 and a typed 3, the controller
            // receives 103, both in the same internal units.
            var absoluteElevation = result;

            // Vertex elevation textbox is always pointing to relative elevation
            var vm = DataContext as EditModeVertexPanelViewModel;
            if (vm is not null)
            {
                if (vm?.SelectedElevationBase?.Elevation is not null)
                    absoluteElevation += vm.SelectedElevationBase.Elevation;
            }

            _editMode._controller.VertexElevation = absoluteElevation;
        }
        else if (sendertextb.Name.Equals(StationTextBox.Name))
        {
            // check if station reference value is valid
            if (result < 0 || result > _editMode?.GetEnvAlignment()?.Structure?.TrajectoryLength)
            {
                // need to unsubscribe from the mouse leave event because showing a warning closes
                // this event rolling back all the changes made
                MouseLeave -= VertexCP_MouseLeave;
                // The panel's window is disabled while the modal Revit dialog is open and
                // re-enabled afterwards. The box is then reset to the controller's current
                // station, so the typed value is discarded.
                UIControlHandler.Window?.Disable();
                Autodesk.Revit.UI.TaskDialog.Show(Localizer.GetLocalizedText("WarningCaption"),
                    Localizer.GetLocalizedText("ReferenceStationRangeWarning"));
                UIControlHandler.Window?.Enable();
                MouseLeave += VertexCP_MouseLeave;
                UpdateStationField(_editMode._controller.VertexStation);
                return;
            }

            // otherwise check if there's other point there with same station but different guid
            var isOtherPointInSameStation = IsOtherPoiintInSameStation(result);
            if (isOtherPointInSameStation)
            {
                // Stations are compared rounded to six decimals. Retyping the vertex's own
                // station, such as 12.3456781 against 12.3456779, which both round to 12.345678,
                // gives no warning.
                var isNewStationDifferentFromActualStation =
                    !Math.Round(_editMode._controller.VertexStation, 6).Equals(Math.Round(result, 6));

                if (isNewStationDifferentFromActualStation)
                {
                    // need to unsubscribe from the mouse leave event because showing a warning closes
                    // this event rolling back all the changes made
                    MouseLeave -= VertexCP_MouseLeave;
                    UIControlHandler.Window?.Disable();
                    Autodesk.Revit.UI.TaskDialog.Show(Localizer.GetLocalizedText("WarningCaption"),
                        Localizer.GetLocalizedText("OtherVertexInSameStationWarning"));
                    UIControlHandler.Window?.Enable();
                    MouseLeave += VertexCP_MouseLeave;
                    UpdateStationField(_editMode._controller.VertexStation);
                }

                // Whenever another point occupies the station, the new value is never assigned,
                // whether or not a warning was shown.
                return;
            }

            _editMode._controller.VertexStation = result;
        }
    }
    
    /// <summary>
    /// Checks if there is another different point (by guid) with the specified station value
    /// already created in the alignment
    /// </summary>
    /// <param name="station"> Station value to check </param>
    /// <returns> true if station value is already taken (different guid)</returns>
    private bool IsOtherPoiintInSameStation(double station)
    {
        // Matches the first vertex point whose station (Item1 of LocationOnAlignment) lies within
        // 1e-3 of the value. For example, 50.0004 matches a point at 50.0.
        VertexPoint pointAtStation = _editMode?.GetEnvAlignment().Structure.GetAllVertexPoints()
            .FirstOrDefault(item => Math.Abs(station - item.LocationOnAlignment.Item1) < 1e-3);

        // A match counts as another point when the controller has no current vertex instance or
        // guid, or when the guids differ.
        return pointAtStation is not null &&
               (_editMode?._controller?._vertexPointInstance?.Guid is null ||
                !_editMode._controller._vertexPointInstance.Guid.Equals(pointAtStation.Guid));
    }

    private void TextBox_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        var input = sender as TextBox;
        input.SelectAll();
    }

    public void UpdateVertexElevationField(double value)
    {
        // With no DataContext the box is not updated at all.
        if (this is null || DataContext is null) return;
        // If the cast or the base lookup throws, the exception is swallowed and the value is shown
        // without the base subtracted.
        try
        {
            var vm = (EditModeVertexPanelViewModel)DataContext;
            if (vm?.SelectedElevationBase?.Elevation is not null)
                value -= (double)vm?.SelectedElevationBase?.Elevation;
        }
        catch { }

        var valueInExternalUnits = AlignmentSetup.Connector.ConvertFromInternalUnits(_document, value);
        var updatedText = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(valueInExternalUnits.ToString().Replace(',', '.'),
            AlignmentSetup.Units);
        if (!ElevationTextBox.Text.Equals(updatedText))
            ElevationTextBox.Text = updatedText;
    }


    private void VerticalCurveSettingsButton_Click(object sender, RoutedEventArgs e)
    {
        // If DataContext is not an EditModeVertexPanelViewModel, the click does nothing.
        var vm = DataContext as EditModeVertexPanelViewModel;
        vm?.CallCurveSettingsWindow();
    }
}

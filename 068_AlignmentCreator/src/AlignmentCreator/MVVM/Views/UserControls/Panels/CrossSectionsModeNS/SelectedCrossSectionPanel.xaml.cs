/*
 * Edits the station of the selected cross section along the corridor trajectory and shows the
 * corridor length. A station committed on lost focus or Enter is validated, adjusted by the view
 * model and turned into a normalized parameter. If that parameter differs, a clone of the
 * alignment receives it, is recorded as an alignment state and replaces the mode's alignment. Back
 * returns to the CrossSectionsPanel.
 */
using System.Linq;
using System;
using AlignmentCreator.Common.AlignmentCreation;
using AlignmentCreator.Common.Modes.CrossSectionsMode.Data;
using AlignmentCreator.Common.Modes.CrossSectionsMode.Management;
using AlignmentCreator.Common.States.AlignmentStates;
using AlignmentCreator.Others;
using Autodesk.Revit.DB;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlignmentCreator.MVVM.Views.UserControls.Panels.CrossSectionsModeNS
{
    using CrossSection = AlignmentCreator.Common.Modes.CrossSectionsMode.Data.CrossSection; // the tool's cross section, not the global CrossSection namespace of another part
    /// <summary>
    /// Interaction logic for SelectedCrossSectionPanel.xaml
    /// </summary>
    public partial class SelectedCrossSectionPanel : UserControl
    {
        private Document _document;
        private CrossSectionsMode _crossSectionsMode;
        private bool _initialized = false;
        public SelectedCrossSectionPanel(Document doc, CrossSectionsMode crossSectionsMode)
        {
            _document = doc;
            _crossSectionsMode = crossSectionsMode;
            InitializeComponent();
            _initialized = true;
            SetDefaultData();
        }

        public void UpdateTrajectoryLength()
        {
            // TrajectoryLength is in internal feet and is 0 if any link is null; it is converted
            // to project length units for the label.
            var lengthInFeet = _crossSectionsMode?.alignment?.Structure?.TrajectoryLength ?? 0;
            var lengthInCurrentUnitsFormat = AlignmentSetup.Connector.ConvertFromInternalUnits(_document, lengthInFeet, InternalUnitType.UT_Length);

            lengthTextBlock.Text = "Length of the corridor: " + AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(lengthInCurrentUnitsFormat.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.UT_Length);
        }

        public void SetDefaultData()
        {
            var defaultWidthValue = AlignmentSetup.Connector.ConvertFromInternalUnits(_document, 0, InternalUnitType.UT_Length);
            stationTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(defaultWidthValue.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.UT_Length);
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!_initialized) return;

            if (_crossSectionsMode?.GetSelectedCrossSection()?.Element?.IsValidObject != true) return;

            if (DataContext is not CrossSectionEditorViewModel vm)
                return;

            if (sender is not TextBox textBox) return;

            double value = 0d;
            // _ is false when parsing fails or Connector is null.
            var _ = AlignmentSetup.Connector?.TryParse(textBox.Text.Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.UT_Length, ref value) ?? false;
            if (textBox.Name.Equals(stationTextBox.Name))
            {
                if (!_ || value < 0)
                {
                    WindowTools.BlinkError(textBox);
                    return;
                }

                // The view model may move the entered station, and the adjusted value is used from
                // here on.
                value = vm.GetCompatibleValueTowardsEvenIndex(value);
                vm.StationAlongTrajectory = value;

                // Edits go to a clone, so the mode's current alignment object stays untouched
                // until the new one is complete.
                var oldAlignment = _crossSectionsMode?.alignment?.Clone();
                if (oldAlignment is null) return;

                // Finds the section in the clone by exact equality of NormalizedParameter with the
                // selected one; this runs before the mode's alignment is replaced.
                var crossSection = oldAlignment.CrossSections?.FirstOrDefault(IsCurrentCrossSection);
                if (crossSection is null) return;

                // AlignToEdge profiles keep their parameter; at this point only
                // vm.StationAlongTrajectory has changed.
                if(crossSection.Profile?.ProfileType.Equals(Common.Data.Enums.ProfileType.AlignToEdge) == true) return;

                var newParameter = _crossSectionsMode?.alignment?.Structure?.GetNormalizedParameterByTrajectory(value);

                // A missing structure makes the parameter fall back to 0.
                var normalizedParameter = newParameter ?? 0;

                // Rounding to 9 decimals treats 0.5000000001 and 0.5 as the same station, so a
                // no-op edit records no state.
                if(Math.Round(crossSection.NormalizedParameter, 9).Equals(Math.Round(normalizedParameter, 9))) return;

                crossSection.NormalizedParameter = normalizedParameter;

                // The state is added first; then the clone becomes the mode's alignment, and its
                // section is selected so the selection refers to the new alignment's object.
                AlignmentStatesManager.Add(_document, new AlignmentState(oldAlignment, Common.Data.Enums.AlignmentGeometryOperations.SetCrossSectionStation));

                _crossSectionsMode.alignment = oldAlignment;
                _crossSectionsMode.SetSelectedCrossSection(crossSection);
            }

            textBox.SelectionStart = textBox.Text.Length;
            textBox.SelectionLength = 0;

            bool IsCurrentCrossSection(CrossSection a) => a.NormalizedParameter.Equals(_crossSectionsMode.GetSelectedCrossSection().NormalizedParameter);
        }
        private void TextBox_Mouse_Double_Click(object sender, MouseButtonEventArgs e)
          => (sender as TextBox)?.SelectAll();

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter commits through the same handler while the box keeps focus; the null args are
            // never read.
            if (e.Key == Key.Enter)
                TextBox_LostFocus(sender, null);
        }

        private void UserControl_Loaded(object sender, MouseEventArgs e)
        {
            if (!_initialized) return;
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(stationTextBox), null);
            Keyboard.ClearFocus();
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            // Goes back to the CrossSectionsPanel, whose back buttons lead to this panel.
            _crossSectionsMode?.SetUIPanel(_crossSectionsMode.crossSectionsPanel);
            WindowTools.CancelSelection(notifyUIManager: false);
        }
    }
}

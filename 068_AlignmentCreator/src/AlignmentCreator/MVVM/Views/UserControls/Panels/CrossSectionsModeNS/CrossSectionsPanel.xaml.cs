/*
 * Edits the width and slope of the profile of the cross section selected in a CrossSectionsMode,
 * and switches the mode's operation or its shown panel. On lost focus, each text box parses,
 * checks and clamps its entry and writes it onto the selected section's Profile. The section is
 * then passed back through SetSelectedCrossSection. Rejected entries make the box blink and change
 * nothing.
 */
using AlignmentCreator.Common.Modes.CrossSectionsMode.Management;
using AlignmentCreator.Common.States.AlignmentStates;
using AlignmentCreator.Others;
using Autodesk.Revit.DB;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


namespace AlignmentCreator.MVVM.Views.UserControls.Panels.CrossSectionsModeNS
{
    /// <summary>
    /// Interaction logic for CrossSectionsPanel.xaml
    /// </summary>
    public partial class CrossSectionsPanel : UserControl
    {
        private Document _document;
        private CrossSectionsMode _crossSectionsMode;
        /// <summary>
        /// Set only after InitializeComponent, so handlers raised while the XAML tree is built
        /// return early.
        /// </summary>
        private bool _initialized = false;
        public CrossSectionsPanel(Document doc, CrossSectionsMode crossSectionsMode)
        {
            _document = doc;
            _crossSectionsMode = crossSectionsMode;
            InitializeComponent();
            _initialized = true;
            SetDefaultData();
        }

        public void SetDefaultData()
        {
            var defaultWidthValue = AlignmentSetup.Connector?.ConvertFromInternalUnits(_document, 0, InternalUnitType.UT_Length);
            // ToString may use a comma as decimal separator in some cultures, and replacing it
            // gives the formatter a dot-separated number; a null Connector result falls back to 0.
            widthTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat((defaultWidthValue ?? 0).ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.UT_Length);
            // Passing true asks Revit to format the zero slope for editing rather than for
            // display.
            slopeTextBox.Text = UnitFormatUtils.Format(AlignmentSetup.Units, SpecTypeId.Slope, 0, true);
        }

        private void CreateNewCrossSectionButton_Click(object sender, RoutedEventArgs e)
        {
            _crossSectionsMode.Operation = Common.Data.Enums.CrossSectionModeOperation.AddNewCrossSection;
            WindowTools.CancelSelection(notifyUIManager: true);
        }

        private void UserControl_Loaded(object sender, MouseEventArgs e)
        {
            if (!_initialized) return;
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(typeComboBox), null);
            Keyboard.ClearFocus();
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!_initialized) return;

            // Null links and a deleted element both end the handler, so nothing is written without
            // a live selected section.
            if (_crossSectionsMode?.GetSelectedCrossSection()?.Element?.IsValidObject != true) return;

            if (sender is not TextBox textBox) return;

            double value = 0d;
            // _ holds whether parsing succeeded; a missing Connector counts as failure and value
            // stays 0.
            var _ = AlignmentSetup.Connector?.TryParse(textBox.Text.Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.UT_Length, ref value) ?? false;
            if (textBox.Name.Equals(widthTextBox.Name))
            {
                // Only the width box is validated: unparsable text or a negative entry such as -2
                // blinks and is left as typed.
                if (!_ || value < 0)
                {
                    WindowTools.BlinkError(textBox);
                    return;
                }

                if (DataContext is CrossSectionEditorViewModel vm)
                {
                    // Clamps the width into the range from vm.SlopeTolerance to MaxProfileWidth:
                    // an entry of 0 becomes SlopeTolerance, and one above the maximum becomes the
                    // maximum.
                    if (value < vm.SlopeTolerance)
                        value = vm.SlopeTolerance;

                    if (value > Geometry.GeometrySettings.MaxProfileWidth)
                        value = Geometry.GeometrySettings.MaxProfileWidth;

                    _crossSectionsMode.GetSelectedCrossSection().Profile.Width = value;

                    _crossSectionsMode.SetSelectedCrossSection(_crossSectionsMode.selectedCrossSection);
                }
            }

            // Moves the caret to the end and clears the selection, also for other text boxes and
            // when DataContext is not a CrossSectionEditorViewModel.
            textBox.SelectionStart = textBox.Text.Length;
            textBox.SelectionLength = 0;
        }

        private void TextBox_Mouse_Double_Click(object sender, MouseButtonEventArgs e)
            => (sender as TextBox)?.SelectAll();

        private void SlopeTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!_initialized) return;

            if (_crossSectionsMode?.GetSelectedCrossSection()?.Element?.IsValidObject != true) return;

            var parseResult = UnitFormatUtils.TryParse(AlignmentSetup.Units, SpecTypeId.Slope, slopeTextBox.Text.Replace(',', '.'), out double result);
            if (!parseResult)
            {
                WindowTools.BlinkError(slopeTextBox);
                return;
            }
            // Degrees are used only for the limit check, and the profile stores the parsed
            // internal value; Abs lets a downward slope pass the same limit as an upward one.
            var slopeResult = UnitUtils.ConvertFromInternalUnits(result, UnitTypeId.SlopeDegrees);
            if (System.Math.Abs(slopeResult) <= Geometry.GeometrySettings.MaximumSlopeInDegrees)
            {
                if (DataContext is CrossSectionEditorViewModel vm)
                {
                    // Rewrites the box with the canonically formatted slope before storing it.
                    slopeTextBox.Text = UnitFormatUtils.Format(AlignmentSetup.Units, SpecTypeId.Slope, result, true);
                    _crossSectionsMode.GetSelectedCrossSection().Profile.Slope = result;
                    _crossSectionsMode.SetSelectedCrossSection(_crossSectionsMode.selectedCrossSection);
                }
            }
            else
                WindowTools.BlinkError(slopeTextBox);
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            _crossSectionsMode?.SetUIPanel(_crossSectionsMode.selectedSectionPanel);
            // Unlike CreateNewCrossSectionButton_Click, this cancels the selection without
            // notifying the UI manager.
            WindowTools.CancelSelection(notifyUIManager: false);
        }

        private void GetFromViewButton_Click(object sender, RoutedEventArgs e)
        {
            _crossSectionsMode?.SetUIPanel(_crossSectionsMode.selectedSectionPanel);
            // Differs from BackButton_Click only by setting applyToPreviousState.
            _crossSectionsMode.applyToPreviousState = true;
            WindowTools.CancelSelection(notifyUIManager: false);
        }
    }
}

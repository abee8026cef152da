/*
 * Backs the terrain-creation panel, which mostly turns button clicks into flags on a
 * CreateTerrainMode followed by WindowHelper.PressEscape(true). While a region is being selected,
 * SwitchSelectionRegion swaps the select and apply buttons, locks the other inputs and registers a
 * keyboard hook whose Enter action clicks apply. Leaving that state unregisters the hook. The
 * panel also keeps the maximum-points box to digits, relabels a combo box's two items as its list
 * opens and closes, and shows a warning with the host window disabled.
 */
using Autodesk.Revit.UI;
using PointCloudAnalyzer.Modes.CreateTerrain;
using PointCloudAnalyzer.Others.Hooks;
using PointCloudAnalyzer.PointCloudToTopography.Handlers;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static Localizer;
using ComboBox = System.Windows.Controls.ComboBox;

namespace PointCloudAnalyzer.UI.Panels
{
    public partial class CreateTerrainPanel : System.Windows.Controls.UserControl
    {
        private readonly CreateTerrainMode _createTerrainMode;
        private readonly KeyboardHookManager _keyboardHookManager;

        public CreateTerrainPanel(CreateTerrainMode createTerrainMode)
        {
            _createTerrainMode = createTerrainMode;
            _keyboardHookManager = new KeyboardHookManager();
            InitializeComponent();


            // The box starts with the mode's current maximum number of points.
            maxPointsTextBox.Text = createTerrainMode.MaximumNumberOfPointsInTopo.ToString();

            // The host window's internal-points checkbox is hooked only when that window already
            // exists.
            if (UIControlHandler.Window != null)
                UIControlHandler.Window.InternalPointsCheckBox.Click += DBPointsCheckboxClicked;
        }

        /// <summary>
        /// The text that a keystroke would produce must be digits not starting with 0, so a
        /// leading zero cannot be typed.
        /// </summary>
        private static readonly Regex _pattern = new Regex(@"^(?!0)\d*$");

        private void DBPointsCheckboxClicked(object sender, RoutedEventArgs e)
        {
            _createTerrainMode.ExtractTerrain = true;
            WindowHelper.PressEscape(true);
        }

        private void SelectionRegionButton_Click(object sender, RoutedEventArgs e)
        {
            _createTerrainMode.IsStartSelectionRegion = true;
            WindowHelper.PressEscape(true);
        }

        /// <summary>
        /// Unlike the other buttons, applying finishes the region selector directly instead of
        /// pressing escape; Finish is skipped when no selector exists.
        /// </summary>
        private void ApplyRegionButton_Click(object sender, RoutedEventArgs e)
        {
            _createTerrainMode.ApplyRegion = true;
            _createTerrainMode?._regionSelector?.Finish();
        }

        private void ResetRegionButton_Click(object sender, RoutedEventArgs e)
        {
            _createTerrainMode.ResetRegion = true;
            WindowHelper.PressEscape(true);
        }

        public void SwitchSelectionRegion(bool isEnabled)
        {
            if (isEnabled)
            {
                selectRegionButton.Visibility = Visibility.Collapsed;
                applyRegionButton.Visibility = Visibility.Visible;
                confirmCheckBox.IsEnabled = false;
                topoModeComboBox.IsEnabled = false;
                maxPointsTextBox.IsEnabled = false;

                // While the hook is registered, Enter is routed to OnEnterPressed.
                _keyboardHookManager?.SetEnterAction(OnEnterPressed);

                _keyboardHookManager?.Register();
            }
            else
            {
                selectRegionButton.Visibility = Visibility.Visible;
                applyRegionButton.Visibility = Visibility.Collapsed;
                confirmCheckBox.IsEnabled = true;
                topoModeComboBox.IsEnabled = true;
                maxPointsTextBox.IsEnabled = true;
                _keyboardHookManager?.Unregister();
            }
        }

        /// <summary>
        /// Ignores Enter unless the apply button is showing. Otherwise it raises the button's Click
        /// routed event, which runs its Click handlers as a real click would, then unregisters the
        /// hook so one press applies once.
        /// </summary>
        private void OnEnterPressed()
        {
            if (!applyRegionButton.Visibility.Equals(Visibility.Visible))
                return;

            applyRegionButton?.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            _keyboardHookManager?.Unregister();
        }

        /// <summary>
        /// Show or hide the reset button and the selection button
        /// </summary>
        public void SelectionRegionButtons(bool isSelectionRegion)
        {
            if (isSelectionRegion)
            {
                resetRegionButton.Visibility = Visibility.Visible;
                selectRegionButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                resetRegionButton.Visibility = Visibility.Collapsed;
                selectRegionButton.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Builds the text the box would hold after the keystroke, replacing any selection, and
        /// rejects it unless it matches. E.g. with "25" and the caret at 0, typing "0" gives "025"
        /// and is rejected, while "1" gives "125" and passes.
        /// </summary>
        private void PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var tb = sender as System.Windows.Controls.TextBox;
            string text = tb.Text.Substring(0, tb.SelectionStart) + e.Text + tb.Text.Substring(tb.SelectionStart + tb.SelectionLength);
            e.Handled = !_pattern.IsMatch(text);
        }

        /// <summary>
        /// Letters appears as number values in the box. this is a small hack around it.
        /// </summary>
        private void ComboBox_DropDownOpened(object sender, System.EventArgs e)
        {
            // Replacing items drops the selection, so the index is saved and restored; the box
            // must already hold at least two items.
            ComboBox cb = sender as ComboBox;
            var tmp = cb.SelectedIndex;
            cb.Items[0] = new ComboBoxItem { Content = Translate("PointsDBItem1") };
            cb.Items[1] = new ComboBoxItem { Content = Translate("PointsDBItem2") };
            cb.SelectedIndex = tmp;
        }

        /// <summary>
        /// Letters appears as number values in the box. this is a small hack around it.
        /// </summary>
        private void ComboBox_DropDownClosed(object sender, System.EventArgs e)
        {
            // The other pair of labels returns on close, with the same index save and restore.
            ComboBox cb = sender as ComboBox;
            var tmp = cb.SelectedIndex;
            cb.Items[0] = new ComboBoxItem { Content = Translate("PointsToFindTerrainItem1") };
            cb.Items[1] = new ComboBoxItem { Content = Translate("PointsToFindTerrainItem2") };
            cb.SelectedIndex = tmp;
        }

        /// <summary>
        /// Disables the host window and blocks its closing while the warning is up; TaskDialog.Show
        /// returns only once the dialog closes, and then both are restored. The do-not-show-again
        /// option is keyed by the dialog's Id.
        /// </summary>
        private void CheckBox_Unchecked_1(object sender, RoutedEventArgs e)
        {
            var window = UIControlHandler.Window;
            window.IsEnabled = false;
            window.AllowClosing = false;
            var taskDialog = new TaskDialog(Translate("KeepPointsDBChecboxWrnTitle"))
            {
                TitleAutoPrefix = false,
                MainContent = Translate("KeepPointsDBChecboxWrn"),
                CommonButtons = TaskDialogCommonButtons.Close,
                DefaultButton = TaskDialogResult.Close
            };

            taskDialog.EnableDoNotShowAgain(taskDialog.Id, false, Translate("KeepPointsDBChecboxWrnDeny"));
            taskDialog.Show();
            window.AllowClosing = true;
            window.IsEnabled = true;
        }
    }
}

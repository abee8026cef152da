/*
 * Drives the options window for turning a point-cloud region into topography inside Revit. The
 * handlers do not do the analysis themselves: they set flags on the shared SessionState and raise
 * Revit external events through RevitSession. Create checks the point limit, on version 2024 or
 * later asks for a level and toposolid type through ToposolidOptionsWindow, then hides the window
 * and raises AnalysisEvent with UseSelectedRegion true. Cancel closes the window, clears
 * SessionState.MainWindow and raises the same event with UseSelectedRegion false. The region
 * buttons toggle SessionState.IsEditing and swap which region buttons are visible.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MultiLan;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PointCloudAnalyzer.PointCloudToTopography.UI
{
    public partial class PrimaryWindow : Window
    {
        /// <summary>
        /// The constructor fills this with the create button, point-limit box, reduce combo and
        /// checkbox; within this class the list is only filled, never read.
        /// </summary>
        public List<FrameworkElement> Controls = new List<FrameworkElement>();
        /// <summary>
        /// Lower bound for the point limit: a smaller entry is rejected and the box is reset to 3.
        /// </summary>
        private readonly int minimumNumber = 3;

        public PrimaryWindow()
        {
            InitializeComponent();
            // set maximum number of points
            MaximumNumberOfPointsInTopo = 10000;
            // The box starts out showing the field's value, so an untouched box parses back to
            // 10000 on Create.
            maxNumberOfPointsTextBox.Text = MaximumNumberOfPointsInTopo.ToString();

            Controls.Add(btnCreate);
            Controls.Add(maxNumberOfPointsTextBox);
            Controls.Add(reduceCombobox);
            Controls.Add(topoOptionCheckBox);

            WindowHelper.PositionWindowOverRevit(RevitSession.UiApplication, this);
        }

        /// <summary>
        /// Static, so the value is shared by every instance and outlives a closed window; it holds
        /// the reduce combo's SelectedIndex, which is -1 when nothing is selected.
        /// </summary>
        public static int ReduceMode = 0;
        public int MaximumNumberOfPointsInTopo = 10000;
        /// <summary>
        /// Matches any run of non-digit characters; the text-input handler uses it to reject typed
        /// input.
        /// </summary>
        private static readonly Regex onlyNumeric = new Regex("[^0-9]+");

        private void BtnDragMove_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton.Equals(MouseButtonState.Pressed))
            {
                DragMove();
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // MainWindow and UseSelectedRegion are cleared before the event is raised, so the
            // raised work sees no window and no chosen region.
            PickModeController.SendEscapeKeys();
            Close();

            SessionState.MainWindow = null;
            SessionState.UseSelectedRegion = false;

            // The event is raised only when it is not already pending, so repeated clicks do not
            // queue it twice.
            if (AnalysisCommandHandler.AnalysisEvent?.IsPending != true)
            {
                RevitSession.SetExternalRequest(AnalysisCommandHandler.AnalysisEvent.Raise());
            }
        }

        private void BtnCreate_Click(object sender, RoutedEventArgs e)
        {
            // parse maximum numbers of points
            try
            {
                // int.Parse throws on empty, non-numeric or too-large text, and the catch below
                // reports it. For an input of "2", the value is below 3, so a message is shown,
                // the box becomes "3" and nothing starts until Create is clicked again.
                MaximumNumberOfPointsInTopo = int.Parse(maxNumberOfPointsTextBox.Text.Trim());
                if (MaximumNumberOfPointsInTopo < minimumNumber)
                {
                    TaskDialog.Show(Localizer.Translate("titleInformation"), Localizer.Translate("maximumNumberValidationMessage") + "\n\nEXAN selects " + minimumNumber.ToString() + " points randomly");
                    maxNumberOfPointsTextBox.Text = minimumNumber.ToString();
                    return;
                }
            }
            catch
            {
                TaskDialog.Show(Localizer.Translate("titleInformation"), Localizer.Translate("validationOfTextBox"));
                return;
            }

            // If the toposolid dialog is dismissed without OK, Create behaves like Cancel. The
            // getters return null rather than throw.
            if (RevitSession.VersionNumber >= 2024)
            {
                var dlg = new ToposolidOptionsWindow(RevitSession.Document);
                dlg.ShowDialog();

                bool isOk = dlg.IsOk;
                if(isOk == true)
                {
                    try
                    {
                        SessionState.TargetLevel = dlg.GetSelectedLevel();
                        SessionState.TargetElementType = dlg.GetSelectedToposolidType();
                    }
                    catch
                    {

                    }
                }
                else
                {
                    BtnCancel_Click(sender, e);
                    return;
                }
            }

            SessionState.IsReady = (bool)topoOptionCheckBox.IsChecked;

            // Hide is used instead of Close, so Closing does not fire and SessionState.MainWindow
            // still refers to this window. Cancel sets UseSelectedRegion to false, and it is set
            // to true here; that flag is what tells the two raises of the same event apart.
            Hide();
            SessionState.UseSelectedRegion = true;

            if (AnalysisCommandHandler.AnalysisEvent?.IsPending != true)
            {
                RevitSession.SetExternalRequest(AnalysisCommandHandler.AnalysisEvent.Raise());
            }
        }
        /// <summary>
         /// This event handler enables specifying point cloud's region in Revit environment
         /// </summary>
        private void SpecifyRegionButton_Click(object sender, RoutedEventArgs e)
        {
            // IsEditing stops the pending event from being raised again while region editing is
            // already active.
            if (!SessionState.IsEditing)
            {
                SessionState.IsEditing = true;
                RevitSession.SetExternalRequest(ExternalEventRunner.PendingEvent.Raise());
            }
        }

        private void ApplyRegionButton_Click(object sender, RoutedEventArgs e)
        {
            if (SessionState.IsEditing)
            {
                SessionState.IsEditing = false;
                PickModeController.SendEscapeKeys();
            }
        }
        /// <summary>
        /// Change <see cref="specifyRegionButton.Visibility"/> and <see cref="applyRegionButton.Visibility"/> based on the <paramref name="isEnabledSelectionMode"/>
        /// </summary>
        /// <param name="isEnabledSelectionMode"></param>
        public void ChangeSelectionRegionButtonVisibility(bool isEnabledSelectionMode)
        {
            // Hidden keeps each button's layout space, so the two buttons can swap in place. Both
            // this method and the next one set specifyRegionButton, so when both are called, the
            // later call decides its state.
            if (isEnabledSelectionMode)
            {
                specifyRegionButton.Visibility = Visibility.Hidden;
                applyRegionButton.Visibility = Visibility.Visible;
            }
            else
            {
                specifyRegionButton.Visibility = Visibility.Visible;
                applyRegionButton.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Change <see cref="specifyRegionButton.Visibility"/> and <see cref="resetRegionButton.Visibility"/> based on the <paramref name="specifyOrSkipRegion"/>
        /// </summary>
        /// <param name="specifyOrSkipRegion"></param>
        public void ChangeVisibilitySpecifyRegionButtons(bool specifyOrSkipRegion)
        {
            if (specifyOrSkipRegion)
            {
                specifyRegionButton.Visibility = Visibility.Visible;
                resetRegionButton.Visibility = Visibility.Hidden;
            }
            else
            {
                specifyRegionButton.Visibility = Visibility.Hidden;
                resetRegionButton.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// This event handler ends region editing and restores the region buttons
        /// </summary>
        /// <param name="e"></param>
        private void ResetRegionButton_Click(object sender, RoutedEventArgs e)
        {
            // Unlike Apply, this sends no escape keys. It calls the visibility methods with false
            // and then true, which leaves specify visible and apply and reset hidden, and then
            // asks for a refresh.
            SessionState.IsEditing = false;
            ChangeSelectionRegionButtonVisibility(false);
            ChangeVisibilitySpecifyRegionButtons(true);
            RevitSession.SetExternalRequest(RefreshHandler2.RefreshEvent.Raise());
        }

        /// <summary>
        /// This event handler changes the textbox input to be only the number , not "Char"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MaxNumberOfPointsTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled blocks the keystroke when the typed text holds any non-digit, such
            // as "-" or ".". Pasted text does not pass through this handler, so Create still
            // parses defensively.
            e.Handled = onlyNumeric.IsMatch(e.Text);
        }

        private void BtnCheckReferences_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult r = MessageBox.Show(Localizer.Translate("referencesWarning"), Localizer.Translate("titleWarning"), MessageBoxButton.YesNo);
            if (r == MessageBoxResult.Yes)
            {
                // The flag is set only on Yes. The Close that follows fires the Closing handler,
                // which clears MainWindow.
                SessionState.IsDrawingEnabled = true;
                Close();
            }
        }

        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // This runs for every Close, including Cancel and the references check, but not for
            // Hide after Create.
            SessionState.MainWindow = null;
        }

        private void ReduceCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ReduceMode = (sender as System.Windows.Controls.ComboBox).SelectedIndex;
        }

        private void ReduceCombobox_DropDownOpened(object sender, EventArgs e)
        {
            // Opening the list swaps in the long labels and closing swaps back to the short ones.
            // Replacing the items can disturb the selection, so the index is saved and restored.
            // The combo must already hold at least two items, or the indexer throws.
            var myComb = sender as System.Windows.Controls.ComboBox;
            int index = myComb.SelectedIndex;
            myComb.Items[0] = new ComboBoxItem { Content = Localizer.Translate("reduceComboboxItem1") };
            myComb.Items[1] = new ComboBoxItem { Content = Localizer.Translate("reduceComboboxItem2") };
            myComb.SelectedIndex = index;
        }

        private void ReduceCombobox_DropDownClosed(object sender, EventArgs e)
        {
            var myComb = sender as System.Windows.Controls.ComboBox;
            int index = myComb.SelectedIndex;
            myComb.Items[0] = new ComboBoxItem { Content = Localizer.Translate("reduceComboboxItemShort1") };
            myComb.Items[1] = new ComboBoxItem { Content = Localizer.Translate("reduceComboboxItemShort2") };
            myComb.SelectedIndex = index;
        }

        private void CbSmoothenOutput_Unchecked(object sender, RoutedEventArgs e)
        {
            // Shown each time the smoothing box is unchecked, unless the user has ticked the
            // do-not-show-again option on an earlier showing.
            TaskDialog td = new TaskDialog(Localizer.Translate("titleInformation"))
            {
                TitleAutoPrefix = false,
                MainContent = Localizer.Translate("warningMessageOfSmoothenOutput"),
                CommonButtons = TaskDialogCommonButtons.Close,
                DefaultButton = TaskDialogResult.Close
            };

            // Enable Do Not Show Again feature
            td.EnableDoNotShowAgain(td.Id, false, Localizer.Translate("NotShowAgainUserMessage"));
            td.Show();
        }
    }
}

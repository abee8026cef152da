/*
 * Runs a WPF dialog that collects project base point settings and hands them to the request
 * handlers through the static ApplicationSettings store. The additional-actions combo box sets
 * ApplicationSettings.CurrentState and swaps the elevation input between an editable number box
 * and a read-only text line. The OK button copies every control into ApplicationSettings, picks
 * the final RequestId and calls WindowHandler.CancelSelection. Other code drives the window
 * through DisableForm/EnableForm, SwitchCloseMode and the SetCurrent methods. Closing is blocked
 * while canClose is false, and the close path depends on ApplicationSettings.GlobalType.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using Autodesk.Revit.UI;
using System.Threading.Tasks;
using SetProjectBasePoint.Handlers;
using SetProjectBasePoint.PressKeyNS;
using SetProjectBasePoint.WPF;
using SetProjectBasePoint.ProjectBasePoint;
using SetProjectBasePoint.SelectionFilters;
using SetProjectBasePoint.MultiLang;

namespace SetProjectBasePoint
{
    public partial class UserForm : Window
    {
        /// <summary>
        /// Revit application handle kept for Window_Loaded, which reads the active document's sea
        /// levels through it.
        /// </summary>
        private UIApplication activeUIApp = null;
        /// <summary>
        /// Window_Closing cancels any close while this is false; DisableForm, EnableForm and
        /// SwitchCloseMode set it.
        /// </summary>
        private bool canClose = true;
        /// <summary>
        /// Read only by btnOK_Click, which returns before touching ApplicationSettings when this is
        /// true.
        /// </summary>
        private bool isLicenseExpire = false;

        public UserForm(UIApplication uiapp)
        {
            InitializeComponent();
            Icon = (ImageSource)MultiLan.ResourceConfigurator.Icon;
            activeUIApp = uiapp;
        }
        /// <summary>
        /// Makes the window visible, then sets the view model as the DataContext of the elevation
        /// box alone, so bindings elsewhere in the window are not affected.
        /// </summary>
        internal void Show(WPF.ElevationViewModel elevationViewModel)
        {
            Show();
            this.txtElevation.DataContext = elevationViewModel;
        }
        /// <summary>
        /// Copies the dialog's state into ApplicationSettings and chooses the RequestId for the
        /// action picked in cmbAdditionalActions; this mapping overrides the one set by the
        /// SelectionChanged handler.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (isLicenseExpire == true)
            {    
                return;
            }
            // Both the parsed value and the raw text are stored, so later steps can use either
            // form.
            ApplicationSettings.PntHeight = txtElevation.InternalValue;
            bool? isKeepOrigin = chbxKeepSurvey.IsChecked;
            int selectedIndex = cmbAdditionalActions.SelectedIndex;
            ApplicationSettings.PntHeightText = this.txtElevation.Text;
            // A three-state checkbox can report null, which is treated as unchecked.
            ApplicationSettings.IsKeepOrigin = isKeepOrigin ?? false;
            // The 'as' casts give null when nothing is selected or the item has another type, so
            // readers of these settings can see null.
            ApplicationSettings.SelectedCoords = cmbCoordSys.SelectedItem as CoordinateSystem;
            ApplicationSettings.SelectedLevel = cmbSeaLevel.SelectedItem as EnvLevel;
            switch (selectedIndex)
            {
                case 0:
                    ApplicationSettings.CurrentState = RequestId.HandlerSelectState;
                    break;
                case 1:
                    ApplicationSettings.CurrentState = RequestId.HandlerSpecifyState;
                    break;
                // Indexes 2 and 3 each have two states, chosen by whether a point cloud is stored;
                // for example, index 3 with no EnvPointCloud gives
                // HandlerAcquireStateVersionZeroDisabled.
                case 2:
                    if (ApplicationSettings.EnvPointCloud != null)
                    {
                        ApplicationSettings.CurrentState = RequestId.HandlerAcquireStateVersionTwoEnabled;
                    }
                    else
                    {
                        ApplicationSettings.CurrentState = RequestId.HandlerAcquireStateVersionTwoDisabled;
                    }
                    break;
                case 3:
                    if (ApplicationSettings.EnvPointCloud != null)
                    {
                        ApplicationSettings.CurrentState = RequestId.HandlerAcquireStateVersionZeroEnabled;
                    }
                    else
                    {
                        ApplicationSettings.CurrentState = RequestId.HandlerAcquireStateVersionZeroDisabled;
                    }
                    break;
                case 4:
                    ApplicationSettings.CurrentState = RequestId.HandlerSpecifyStateWithFilter;
                    break;
                case 5:
                    ApplicationSettings.CurrentState = RequestId.HandlerConvertSharedCoordinatesToInternal;
                    break;
                case 6:
                    ApplicationSettings.CurrentState = RequestId.WPF;
                    break;              
                // An index of -1 (nothing selected) or above 6 leaves CurrentState as it was.
                default:
                    break;
            }
            // Runs for every index that gets past the early return, including the default case.
            WindowHandler.CancelSelection();
        }
        /// <summary>
        /// Fills the captions from the language resources, each under its control's name, and the coordinate system
        /// and sea level lists, their first entries picked.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Title = MultiLangController.GetStringValueByVariableName("windowSetCoordinates");
            grpPreferences.Header = MultiLangController.GetStringValueByVariableName("grpPreferences");
            grpSeaLevel.Header = MultiLangController.GetStringValueByVariableName("grpSeaLevel");
            txtBlockKeepInternalOrigin.Text = MultiLangController.GetStringValueByVariableName("txtBlockKeepInternalOrigin");
            txtBlockSeaLevel.Text = MultiLangController.GetStringValueByVariableName("txtBlockSeaLevel");
            txtBlockSelectSeaLevel.Text = MultiLangController.GetStringValueByVariableName("txtBlockSelectSeaLevel");
            btnOK.Content = MultiLangController.GetStringValueByVariableName("btnOk");
            btnCancel.Content = MultiLangController.GetStringValueByVariableName("btnCancel");
            cmbCoordSys.ItemsSource = MainBL.GetCoordinateSystems();
            cmbCoordSys.SelectedIndex = 0;
            cmbSeaLevel.ItemsSource = MainBL.GetSeaLevels(activeUIApp.ActiveUIDocument.Document);
            cmbSeaLevel.SelectedIndex = 0;
        }
        /// <summary>
        /// Sets GlobalType to Standalone before Close, so Window_Closed takes the CloseHandlers
        /// branch. If canClose is false the close is cancelled, but the selection is still
        /// cancelled and GlobalType still reset.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            WindowHandler.CancelSelection();
            ApplicationSettings.GlobalType = GlobalType.Standalone;
            Close();
        }
        /// <summary>
        /// Reconfigures the form each time the action changes: it chooses numeric or text elevation
        /// input, sets the hint labels and moves CurrentState to the matching RequestId. Cases that
        /// switch between the two inputs reset InternalValue to 0, so a number typed for one action
        /// does not carry over to another.
        /// </summary>
        private void cmbAdditionalActions_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            switch (cmbAdditionalActions.SelectedIndex)
            {
                // Index 0 cancels the running selection only when the previous state was one of
                // the four picking states, then falls back to HandlerSpecifyState.
                case 0:
                    this.txtElevation.IsEnabled = true;
                    if (this.txtElevationText.Visibility == Visibility.Visible)
                    {
                        this.txtElevation.Visibility = Visibility.Visible;
                        this.txtElevation.InternalValue = 0;
                        this.txtElevationText.Visibility = Visibility.Collapsed;
                    }
                    HideAllLabels();
                    if (ApplicationSettings.CurrentState is RequestId.HandlerSelectState || ApplicationSettings.CurrentState is RequestId.HandlerAcquireStateVersionZeroEnabled ||
                        ApplicationSettings.CurrentState is RequestId.HandlerAcquireStateVersionTwoEnabled ||
                        ApplicationSettings.CurrentState is RequestId.HandlerSpecifyStateWithFilter)
                    {
                        WindowHandler.CancelSelection();
                    }
                    ApplicationSettings.CurrentState = RequestId.HandlerSpecifyState;
                    break;
                case 1:
                    this.txtElevation.IsEnabled = true;
                    if (this.txtElevationText.Visibility == Visibility.Visible)
                    {
                        this.txtElevation.Visibility = Visibility.Visible;
                        this.txtElevation.InternalValue = 0;
                        this.txtElevationText.Visibility = Visibility.Collapsed;
                    }
                    // Index 1 starts from the shared project base point's elevation; a stored 0
                    // leaves the box at 0, since the reset above already set it.
                    if (ApplicationSettings.PbpShared.Elevation != 0)
                    {
                        txtElevation.InternalValue = ApplicationSettings.PbpShared.Elevation;
                    }
                    HideAllLabels();
                    if (ApplicationSettings.CurrentState is RequestId.HandlerSelectState || ApplicationSettings.CurrentState is RequestId.HandlerAcquireStateVersionZeroEnabled ||
                        ApplicationSettings.CurrentState is RequestId.HandlerAcquireStateVersionTwoEnabled ||
                        ApplicationSettings.CurrentState is RequestId.HandlerSpecifyStateWithFilter)
                    {
                        WindowHandler.CancelSelection();
                    }
                    ApplicationSettings.CurrentState = RequestId.HandlerSpecifyState;
                    break;
                // Index 2 replaces the number box with an explanatory text line, so no elevation
                // can be entered, and it always cancels any running selection.
                case 2:
                    this.txtElevation.IsEnabled = false;
                    if (this.txtElevation.Visibility == Visibility.Visible)
                    {
                        this.txtElevation.Visibility = Visibility.Collapsed;
                        this.txtElevationText.Visibility = Visibility.Visible;
                        this.txtElevation.InternalValue = 0;
                    }
                    this.txtElevationText.Text = MultiLangController.GetStringValueByVariableName(LanguageKeys.ExtraActionWithShared);
                    LabelsForAcquiring();
                    WindowHandler.CancelSelection();
                    ApplicationSettings.CurrentState = RequestId.HandlerSelectState;
                    break;
                // Indexes 3 and 4 keep the number box but start a picking state; they differ only
                // in their hint label and RequestId.
                case 3:
                    this.txtElevation.IsEnabled = true;
                    if (this.txtElevationText.Visibility == Visibility.Visible)
                    {
                        this.txtElevationText.Visibility = Visibility.Collapsed;
                        this.txtElevation.Visibility = Visibility.Visible;
                        this.txtElevation.InternalValue = 0;
                    }
                    LabelsForAcquiring();
                    WindowHandler.CancelSelection();
                    ApplicationSettings.CurrentState = RequestId.HandlerAcquireStateVersionZeroEnabled;
                    break;
                case 4:
                    this.txtElevation.IsEnabled = true;
                    if (this.txtElevationText.Visibility == Visibility.Visible)
                    {
                        this.txtElevationText.Visibility = Visibility.Collapsed;
                        this.txtElevation.Visibility = Visibility.Visible;
                        this.txtElevation.InternalValue = 0;
                    }
                    LabelsForRefPoints();
                    WindowHandler.CancelSelection();
                    ApplicationSettings.CurrentState = RequestId.HandlerAcquireStateVersionTwoEnabled;
                    break;
                // Index 5 also hides the number box behind explanatory text, using a different
                // message from index 2.
                case 5:
                    this.txtElevation.IsEnabled = false;
                    if (this.txtElevation.Visibility == Visibility.Visible)
                    {
                        this.txtElevation.Visibility = Visibility.Collapsed;
                        this.txtElevationText.Visibility = Visibility.Visible;
                        this.txtElevation.InternalValue = 0;
                    }
                    this.txtElevationText.Text = MultiLangController.GetStringValueByVariableName(LanguageKeys.ConvertSharedToInternal);
                    LabelsForRefPoints();
                    WindowHandler.CancelSelection();
                    ApplicationSettings.CurrentState = RequestId.HandlerSpecifyStateWithFilter;
                    break;
                // Index 6 runs the same steps as index 0 here; the OK handler is where it maps to
                // RequestId.WPF.
                case 6:
                    this.txtElevation.IsEnabled = true;
                    if (this.txtElevationText.Visibility == Visibility.Visible)
                    {
                        this.txtElevationText.Visibility = Visibility.Collapsed;
                        this.txtElevation.Visibility = Visibility.Visible;
                        this.txtElevation.InternalValue = 0;
                    }
                    HideAllLabels();
                    if (ApplicationSettings.CurrentState is RequestId.HandlerSelectState || ApplicationSettings.CurrentState is RequestId.HandlerAcquireStateVersionZeroEnabled ||
                        ApplicationSettings.CurrentState is RequestId.HandlerAcquireStateVersionTwoEnabled ||
                        ApplicationSettings.CurrentState is RequestId.HandlerSpecifyStateWithFilter)
                    {
                        WindowHandler.CancelSelection();
                    }
                    ApplicationSettings.CurrentState = RequestId.HandlerSpecifyState;
                    break;
                // Returns when nothing is selected (index -1), leaving labels and state untouched.
                default:
                    return;
            }
        }
        /// <summary>
        /// lblRed shows the instruction and lblLight is collapsed and emptied. The Collapsed state
        /// is what lets SetCurrentLink and SetCurrentPoints write their caption on their first
        /// call.
        /// </summary>
        public void LabelsForRefPoints()
        {
            lblRed.Content = MultiLangController.GetStringValueByVariableName(LanguageKeys.AcquirePointsFromRefPoints);
            lblRed.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorConfiguration.CommonRed));
            lblRed.Visibility = Visibility.Visible;
            lblLight.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorConfiguration.CommonLightGrey));
            lblLight.Visibility = Visibility.Collapsed;
            lblLight.Content = null;
        }
        /// <summary>
        /// Same layout as LabelsForRefPoints, but with the click-to-acquire instruction text.
        /// </summary>
        public void LabelsForAcquiring()
        {
            lblRed.Content = MultiLangController.GetStringValueByVariableName(LanguageKeys.AcquirePointsByClicking);
            lblRed.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorConfiguration.CommonRed));
            lblRed.Visibility = Visibility.Visible;
            lblLight.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorConfiguration.CommonLightGrey));
            lblLight.Visibility = Visibility.Collapsed;
            lblLight.Content = null;
        }
        /// <summary>
        /// Same text as LabelsForRefPoints, but lblLight is given the light blue brush instead of
        /// light grey.
        /// </summary>
        public void LabelsForPointCloud()
        {
            lblLight.Visibility = Visibility.Collapsed;
            lblLight.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorConfiguration.LightBlue));
            lblLight.Content = null;
            lblRed.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorConfiguration.CommonRed));
            lblRed.Visibility = Visibility.Visible;
            lblRed.Content = MultiLangController.GetStringValueByVariableName(LanguageKeys.AcquirePointsFromRefPoints);
        }
        /// <summary>
        /// Greys the controls and blocks closing until EnableForm or SwitchCloseMode(true) runs.
        /// Setting IsEnabled on the window also disables its child controls, so they stop taking
        /// input.
        /// </summary>
        public void DisableForm()
        {
            this.IsEnabled = false;
            grpPreferences.Foreground = Brushes.Gray;
            grpSeaLevel.Foreground = Brushes.Gray;
            cmbAdditionalActions.Foreground = Brushes.Gray;
            txtBlockKeepInternalOrigin.Foreground = Brushes.Gray;
            lblLight.Foreground = Brushes.LightGray;
            BrushConverter brushConverter = new BrushConverter();
            lblRed.Foreground = (Brush)brushConverter.ConvertFromString("#FFC5C5C5");
            cmbSeaLevel.Foreground = Brushes.Gray;
            canClose = false;
        }
        /// <summary>
        /// Restores the colours and lets the window close again. The label brushes come from fixed
        /// hex strings rather than from ColorConfiguration.
        /// </summary>
        public void EnableForm()
        {
            this.IsEnabled = true;
            grpPreferences.Foreground = Brushes.Black;
            grpSeaLevel.Foreground = Brushes.Black;
            cmbAdditionalActions.Foreground = Brushes.Black;
            txtBlockKeepInternalOrigin.Foreground = Brushes.Black;
            lblLight.Foreground = (Brush)new BrushConverter().ConvertFromString("#FFBAC2EF");
            lblRed.Foreground = (Brush)new BrushConverter().ConvertFromString("#FFFF0000");
            cmbSeaLevel.Foreground = Brushes.Black;
            canClose= true;
        }
        /// <summary>
        /// The first call, while lblLight is collapsed, turns lblLight into a caption. Every call
        /// then writes ApplicationSettings.LinkName into lblRed as the value.
        /// </summary>
        public void SetCurrentLink()
        {
            if (lblLight.Visibility == Visibility.Collapsed)
            {
                lblLight.Content = MultiLangController.GetStringValueByVariableName(LanguageKeys.TakenFromLinkFile) + ":";
                lblLight.Visibility = Visibility.Visible;
            }
            lblRed.Content = ApplicationSettings.LinkName;
        }
        /// <summary>
        /// The roles are the reverse of SetCurrentLink: lblRed becomes the light blue caption and
        /// lblLight shows the count in red. After three points are collected, lblLight shows 3.
        /// Later calls only update the count.
        /// </summary>
        public void SetCurrentPoints()
        {
            if (lblLight.Visibility == Visibility.Collapsed)
            {
                lblRed.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorConfiguration.LightBlue));
                lblRed.Content = MultiLangController.GetStringValueByVariableName(LanguageKeys.TakenFromPoints);
                lblLight.Visibility = Visibility.Visible;
                lblLight.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorConfiguration.CommonRed));
            }
            lblLight.Content = ApplicationSettings.Points.Count;
        }
        /// <summary>
        /// Uses Hidden rather than Collapsed, so the labels keep their layout space. SetCurrentLink
        /// and SetCurrentPoints test for Collapsed, so they skip their caption setup while the
        /// labels are in this state. The null checks let this run before the labels exist.
        /// </summary>
        private void HideAllLabels()
        {
            if (lblLight != null)
            {
                lblLight.Visibility = Visibility.Hidden;
                lblLight.Content = null;
                lblLight.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorConfiguration.LightBlue));
            }
            if (lblRed != null)
            {
                lblRed.Visibility = Visibility.Hidden;
                lblRed.Content = null;
                lblRed.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorConfiguration.CommonRed));
            }
        }
        /// <summary>
        /// In standalone mode the handlers are shut down. In any other mode, GlobalType is reset at
        /// once and the selection is cancelled about 300 ms later in a task continuation.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (ApplicationSettings.GlobalType is GlobalType.Standalone)
            {
                ApplicationFacade.CloseHandlers();
            }
            else
            {
                // ContinueWith runs CloseSelection only after the delay and does not wait for the
                // close handler to finish.
                Task.Delay(300).ContinueWith(t => CloseSelection());
                ApplicationSettings.GlobalType = GlobalType.Standalone;
            }
        }
        private void CloseSelection()
        {
            WindowHandler.CancelSelection();
        }
        /// <summary>
        /// Sets only the close gate; unlike DisableForm and EnableForm, it leaves colours and
        /// IsEnabled unchanged.
        /// </summary>
        public void SwitchCloseMode(bool v)
        {
            canClose = v;
        }
        /// <summary>
        /// Cancelling here stops every close request that raises Closing, including the Close call
        /// in btnCancel_Click.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if(canClose == false)
            {
                e.Cancel = true;
            }    
        }
    }
}

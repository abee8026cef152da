/*
 * Shows a toposolid properties model in a Revit-hosted WPF window and returns the user's choices
 * through that same model and two events. Show stores the model and the load handler later binds
 * it as the data context, so Show must get the model before the window loads. Apply and Cancel set
 * the model's success flag and then close the window, and closing raises ViewClosing. Changes to
 * either phase combo are checked against the model's phase-order rule and, if they break it,
 * trigger a Revit task dialog warning. Once a native handle exists, the title bar's minimize and
 * maximize buttons are removed.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.TypePropertiesViewNS.CurvedEdgeConditionWPF;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.TypePropertiesViewNS
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    /// <summary>
    /// Interaction logic for ToposolidPropertiesView.xaml
    /// </summary>
    internal partial class ToposolidPropertiesView : Window, IToposolidPropertiesView
    {
        /// <summary>
        /// Set only by Show(ToposolidProperties); the button and combo handlers dereference it, so
        /// the window must be opened through that overload rather than the plain Show().
        /// </summary>
        private ToposolidProperties viewDataModel;

        private IntPtr _windowHandle;
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Index passed to GetWindowLong and SetWindowLong to read or write the window's style
        /// bits.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x00010000;
        private const int WS_MINIMIZEBOX = 0x00020000;

        public ToposolidPropertiesView()
        {
            Icon = IoCContainer.ResolveMain<IMultiLangManager>().GetIconImageSource();
            this.InitializeComponent();
        }

        #region IDataBind
        public event Action EditTypePushed;
        public event Action ViewClosing;
        /// <summary>
        /// Returns the same instance passed to Show, so callers see IsSucceed and any edits made
        /// while the window was open.
        /// </summary>
        public ToposolidProperties Get()
        {
            return viewDataModel;
        }
        public void Show(ToposolidProperties toposolidProperties)
        {
            this.viewDataModel = toposolidProperties;
            Show();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = viewDataModel;
        }
        #endregion

        #region 窗口生命週期
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            ViewClosing?.Invoke();
        }
        #endregion

        #region 按鈕
        private void btnEditType_Click(object sender, RoutedEventArgs e)
        {
            EditTypePushed?.Invoke();
        }

        private void btnApplyChanges_Click(object sender, RoutedEventArgs e)
        {
            // Close runs the closing path after this, so ViewClosing listeners can read IsSucceed
            // to tell Apply from Cancel.
            viewDataModel.IsSucceed = true;
            Close();
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            viewDataModel.IsSucceed = false;
            Close();
        }
        #endregion

        private void cmbPhaseCreated_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This handler passes true and the demolished-phase handler passes false, each naming
            // which side of the order check to report.
            if (!viewDataModel.IsValidPhaseOrder(true))
            {
                var errorMsg = IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.PhaseCreatedLaterThanPhaseDemolishedError);
                new Autodesk.Revit.UI.TaskDialog("Warning")
                {
                    MainInstruction = errorMsg,
                    Id = "PhaseWarning"
                }.Show();
                // Queued on the dispatcher so focus goes back to this window only after the dialog
                // call has returned.
                this.Dispatcher.BeginInvoke((System.Threading.ThreadStart)(() => this.Focus()));
            }
        }

        private void cmbPhaseDemolished_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!viewDataModel.IsValidPhaseOrder(false))
            {
                var errorMsg = IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.PhaseDemolishedEarlierThanPhaseCreatedError);
                new Autodesk.Revit.UI.TaskDialog("Warning")
                {
                    MainContent = errorMsg,
                    Id = "PhaseWarning"
                }.Show();
                this.Dispatcher.BeginInvoke((System.Threading.ThreadStart)(() => this.Focus()));
            }
        }

        private void btnCurvedEdgeCondition_Click(object sender, RoutedEventArgs e)
        {
            CurvedEdgeConditionForm form = new CurvedEdgeConditionForm(viewDataModel.CurveEdgeCondition);

            // ShowDialog returns a nullable bool, and only an explicit true applies the result;
            // the cast requires the form's Tag to hold a boxed int.
            if (form.ShowDialog() == true)
            {
                int result = (int)form.Tag;
                viewDataModel.CurveEdgeCondition = result;
            }

        }

        private void cmbComments_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            // A native handle exists only from SourceInitialized onward, which is why the style is
            // changed here and not in the constructor.
            _windowHandle = new WindowInteropHelper(this).Handle;
            HideMinimizeAndMaximizeButtons();
        }
        protected void HideMinimizeAndMaximizeButtons()
        {
            // Skips the style change when no native window exists yet.
            if (_windowHandle != IntPtr.Zero)
            {
                // Reads the current style, clears both button bits and writes the rest back
                // unchanged; for example, 0x00CF0000 becomes 0x00CC0000.
                SetWindowLong(_windowHandle, GWL_STYLE, GetWindowLong(_windowHandle, GWL_STYLE) & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX);
            }
        }
    }
}

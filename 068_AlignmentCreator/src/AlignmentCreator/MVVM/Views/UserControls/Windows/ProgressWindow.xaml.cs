/*
 * Shows a progress bar that other code advances through UpdateProgressBar. The static
 * IsWindowClosed flag is cleared when an instance is created and set once it closes, so callers
 * can check whether the user has closed the window. A close request is refused whenever
 * ThemeBrushes.IsThemeEnabled is false.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using AlignmentCreator.Others;
using System.Reflection;

namespace AlignmentCreator.MVVM.Views.UserControls.Windows
{
    public partial class ProgressWindow : Window
    {
        /// <summary>
        /// Static, so it reflects the state of the most recently created window.
        /// </summary>
        public static bool IsWindowClosed;
        /// <summary>
        /// Holds the latest value until SetProgressValue copies it to the bar.
        /// </summary>
        private int progressValue = 0;

        public ProgressWindow(UIApplication uiapp)
        {
            IsWindowClosed = false;

            this.InitializeComponent();

            this.Title = LocalizationHelper.Translate("Ultimate Terrain Design");
            SetWindowIcon();

            WindowTools.SetStartupLocation(uiapp, this);
        }

        /// <summary>
        /// Sets window icon.
        /// </summary>
        private void SetWindowIcon()
        {
            this.Icon = MultiLan.ResourceConfigurator.Icon;
            if (Icon == null)
                try
                {
                    string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                    Icon = new BitmapImage(new Uri("pack://application:,,,/" + assemblyName + ";component/Resources/Icon2026.ico"));
                }
                catch
                {
                }
        }

        /// <summary>
        /// Stores the value, then runs SetProgressValue through the window's Dispatcher at
        /// Background priority. Dispatcher.Invoke waits until the delegate has run, so the method
        /// can be called from another thread and returns only after the bar shows the value.
        /// </summary>
        public void UpdateProgressBar(int value)
        {
            progressValue = value;
            Dispatcher.Invoke(new ProgressUpdateDelegate(SetProgressValue),
                System.Windows.Threading.DispatcherPriority.Background);
        }

        private void SetProgressValue() => progressBar.Value = progressValue;
        
        private delegate void ProgressUpdateDelegate();

        private void Window_Closed(object sender, EventArgs e) => IsWindowClosed = true;

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // When the theme is not enabled, the close is cancelled and the window stays open.
            if (!ThemeBrushes.IsThemeEnabled)
                e.Cancel = true;
        }
    }
}

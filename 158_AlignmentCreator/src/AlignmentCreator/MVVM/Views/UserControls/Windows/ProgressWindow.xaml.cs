/*
 * Shows a progress bar for a long operation and keeps a static flag that tells callers whether the
 * window has closed. The constructor clears that flag, loads the window, localizes the title, sets
 * the icon and positions the window against Revit. Callers then push values through
 * UpdateProgressBar, and OnClosed sets the flag.
 */
using System;
using System.Windows;
using Autodesk.Revit.UI;
using Application = System.Windows.Application;
using System.Reflection;
using System.Windows.Media.Imaging;
using MultiLan;
using System.ComponentModel;
using AlignmentCreator.Common.Data;

namespace AlignmentCreator.MVVM.Views.UserControls.Windows
{
    /// <summary>
    /// Window for processing import actions
    /// </summary>
    public partial class ProgressWindow
    {
        public static bool IsWindowClosed = false;

        private int _value = 0;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="uiapp"> Instance of revit application</param>
        public ProgressWindow(UIApplication uiapp)
        {
            // The flag is static and outlives each window, so it is cleared here or a previously
            // closed window would leave it true.
            IsWindowClosed = false;
            InitializeComponent();

            Title = Localizer.GetLocalizedText("Progress");

            SetIcon();
            

            AlignmentCreator.Others.WindowTools.SetStartupLocation(uiapp, this);
        }

        /// <summary>
        /// Set the setting of the icon
        /// </summary>
        private void SetIcon()
        {
            this.Icon = MultiLan.ResourceConfigurator.Icon;

            if (this.Icon == null)
            {
                try
                {
                    var assemblyNameString = Assembly.GetExecutingAssembly().GetName().Name;
                    this.Icon = new BitmapImage(new Uri($"pack://application:,,,/{assemblyNameString};component/{AlignmentCreator.Common.Data.Constants.IconName}"));
                }
                catch
                {

                }
            }
        }

        public void UpdateProgressBar(int value)
        {
            _value = value;
            // Invoke runs the assignment on the window's dispatcher thread at Background priority
            // and waits for it to finish.
            this.Dispatcher.Invoke(new Action(() => progressBar.Value = _value), System.Windows.Threading.DispatcherPriority.Background);
            
        }

        private void OnClosed(object sender, EventArgs e)
        {
            IsWindowClosed = true;
        }

        private void ProgressWindow_OnClosing(object sender, CancelEventArgs e)
        {
            // While UseThemeColors is false, every close attempt is cancelled, so OnClosed never
            // runs and IsWindowClosed stays false.
            if (ThemeBrushes.UseThemeColors is false)
                e.Cancel = true;
        }
    }
}

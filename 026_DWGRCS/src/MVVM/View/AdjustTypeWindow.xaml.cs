/*
 * Code-behind for the type-adjust window: it sets the icon from the shared resource or an embedded
 * fallback, parents the window to Revit, and resets MainViewModel.IsAdjustTypeWindowRun to false
 * when the window is cancelled or closed.
 */
using static NordeZa.InterfaceTools.WindowTools;
using DWGRCS.MVVM.VM;
using MultiLan;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;

namespace DWGRCS.MVVM.View
{
    /// <summary>
    /// Interaction logic for AdjustTypeWindow.xaml
    /// </summary>
    public partial class AdjustTypeWindow : Window, ICloseable
    {
        public AdjustTypeWindow()
        {
            InitializeComponent();
            SetLan();
            WindowProvider.SetRevitAsFather(this, Common.Data.UIApp);
        }
        private void SetLan()
        {
            base.Icon = ResourceConfigurator.Icon;
            if (base.Icon == null)
            {
                try
                {
                    string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                    base.Icon = new BitmapImage(new Uri("pack://application:,,,/" + assemblyName + ";component/Resources/DWin32_32.ico"));
                }
                catch { }
            }
        }
        /// <summary>
        /// Resets the run flag right after Close; OnClosed resets it too, so both paths leave it
        /// false.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            (DataContext as MainViewModel).IsAdjustTypeWindowRun = false;
        }

        /// <summary>
        /// The OK button only hides the error popup and leaves the window open.
        /// </summary>
        private void btnOkClick(object sender, RoutedEventArgs e)
        {
            popError.IsOpen = false;
        }
        private void OnClosed(object sender, EventArgs e)
        {
            (DataContext as MainViewModel).IsAdjustTypeWindowRun = false;
        }
    }
}

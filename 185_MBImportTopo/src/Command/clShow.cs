/*
 * Opens a modal WPF window over Revit. CreateAndSetupWindow builds a StartWindow, binds it to a
 * new MainViewModel that gets the document and the window, places it at a point from
 * WindowLocationProvider, makes Revit's main window its owner, then blocks in ShowDialog.
 * CloseWindow sets IsClose and closes that window, so it needs CreateAndSetupWindow to have run
 * first.
 */
using Autodesk.Revit.UI;

using MBImportTopo.Common;
using MBImportTopo.MVVM.View;
using MBImportTopo.MVVM.VM;

using System.Drawing;
using System.Windows;

using WindowLocationProviderNS;

namespace MBImportTopo.Command
{
    public class clShow
    {
        readonly UIApplication uiapp;
        readonly UIDocument uidoc;
        StartWindow mainWindow;

        public clShow(UIApplication uiapp1, UIDocument uidoc1)
        {
            uiapp = uiapp1;
            uidoc = uidoc1;
        }

        public bool IsClose = false;
        public MainViewModel mainViewModel;
        public void CreateAndSetupWindow()
        {
            // IsClose is reset on every opening, so it is true only after CloseWindow has run on
            // the current window.
            IsClose = false;
            mainWindow = new StartWindow();
            mainViewModel = new MainViewModel(uidoc, mainWindow);
            mainWindow.DataContext = mainViewModel;
            SetWindowPosition(mainWindow);

            System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(mainWindow);
            SetWindowOwner(ref helper);
            // ShowDialog returns only after the window has closed.
            mainWindow.ShowDialog();
        }
        private void SetWindowOwner(ref System.Windows.Interop.WindowInteropHelper helper)
        {
            helper.Owner = uiapp.MainWindowHandle;
        }
        private void SetWindowPosition(System.Windows.Window window)
        {
            System.Drawing.Point point = WindowLocationProvider.GetLocationPoint(uiapp);
            // Without Manual startup location, WPF ignores the Left and Top values set below.
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.Left = point.X;
            window.Top = point.Y;
        }
        public void CloseWindow()
        {
            IsClose = true;
            mainWindow.Close();
        }
    }
}

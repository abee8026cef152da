/*
 * Opens the tool window modelessly over Revit and lets the caller poll it afterwards. Show creates
 * the window with a fresh view model, places it at a provider-supplied point, makes Revit's main
 * window its owner and displays it. IsShown and IsFinished read from that window, so they need
 * Show to have run.
 */
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.UI;
using EnvTopo.Entities.RevitViewNS.MVVM.View;
using EnvTopo.Entities.RevitViewNS.MVVM.VM;
using WindowLocationProviderNS;


namespace EnvTopo.Entities.RevitViewNS
{
    public class RevitView : IRevitView
    {
        private RevitWindow _view;

        public void Show(UIApplication uiApplication)
        {
            _view = new RevitWindow
            {
                DataContext = new VIewModel()
            };
            SetStartupLocation(_view, uiApplication);
            SetRevitAsFather(_view, uiApplication);
            _view.Show();
        }

        public bool IsShown()
        {
            return _view.IsShown();
        }

        public bool IsFinished()
        {
            return ((VIewModel)_view.DataContext).IsFinished();
        }

        private void SetRevitAsFather(RevitWindow mainView, UIApplication uiapp)
        {
            var hWndRevit = new WindowInteropHelper(mainView);
            // Setting the native owner keeps the window above Revit and tied to it, since
            // Window.Owner accepts only a WPF window, not a Win32 handle.
            hWndRevit.Owner = uiapp.MainWindowHandle;
        }

        private void SetStartupLocation(RevitWindow mainView, UIApplication uiapp)
        {
            var locationPoint = WindowLocationProvider.GetLocationPoint(uiapp);

            mainView.WindowStartupLocation = WindowStartupLocation.Manual;
            mainView.Top = locationPoint.Y;
            mainView.Left = locationPoint.X;
        }
    }
}

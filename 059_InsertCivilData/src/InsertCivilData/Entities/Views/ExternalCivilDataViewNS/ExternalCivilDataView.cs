/*
 * Shows a modal WPF window for a view model inside Revit, and can reopen that window later with
 * the same view model. Show stores the UIApplication, creates a fresh view model and registers it
 * with ViewModelManager. It then links window and view model closing, parents the window to Revit,
 * positions it at a point from WindowProvider, and blocks on ShowDialog. Restart reuses the stored
 * view model and UIApplication and places the new window at the view model's saved Top and Left.
 */
using System.Windows;
using Autodesk.Revit.UI;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.View;
using static NordeZa.InterfaceTools.WindowTools;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS
{
    internal class ExternalCivilDataView : IExternalCivilDataView
    {
        private ExternalCivilDataViewModel _mainViewModel;
        private UIApplication _uiApp;

        public ExternalCivilDataView()
        {
        }

        public void Show(UIApplication uiapp)
        {
            InitVariables(uiapp);

            _mainViewModel = new ExternalCivilDataViewModel(uiapp);
            ViewModelManager.Init(_mainViewModel);
            var startView = new RhinoStuffWindow { DataContext = _mainViewModel };
            // Closing is linked both ways: the view model raises CloseWindowEvent to close the
            // window, and the window's Closed event calls back into the view model's
            // OnWindowClose.
            _mainViewModel.CloseWindowEvent += () => startView.Close();
            startView.Closed += _mainViewModel.OnWindowClose;
            SetRevitAsFather(uiapp, startView);
            SetStartupLocation(uiapp, startView);
            startView.ShowDialog();
        }

        private void InitVariables(UIApplication uiapp)
        {
            _uiApp = uiapp;
        }

        private void SetStartupLocation(UIApplication uiapp, Window startView)
        {
            var centerPoint = WindowProvider.GetLocationPoint(uiapp);
            // Manual startup location is required, otherwise WPF ignores the Top and Left values
            // set below.
            startView.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            startView.Top = centerPoint.Y;
            startView.Left = centerPoint.X;
        }

        private void SetRevitAsFather(UIApplication uiApplication, Window startView)
        {
            WindowProvider.SetRevitAsFather(startView, uiApplication);
        }

        public void Restart()
        {
            // Restart depends on the view model and UIApplication stored by an earlier Show;
            // before that it returns without opening anything.
            if(_mainViewModel is null)
                return;

            var startView = new RhinoStuffWindow { DataContext = _mainViewModel };
            _mainViewModel.CloseWindowEvent += () => startView.Close();
            startView.Closed += _mainViewModel.OnWindowClose;
            SetRevitAsFather(_uiApp, startView);
            SetWindowStartUpLocationFromOldCoordinates(startView, _mainViewModel);
            // RestartCommand receives the new window, and SetSavedData then runs on it, both
            // before ShowDialog, which blocks until the window closes.
            _mainViewModel.RestartCommand.Execute(startView);
            startView.SetSavedData();
            startView.ShowDialog();
        }

        private void SetWindowStartUpLocationFromOldCoordinates(RhinoStuffWindow startView, ExternalCivilDataViewModel mainViewModel)
        {
            startView.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            startView.Top = mainViewModel.Top;
            startView.Left = mainViewModel.Left;
        }
    }
}

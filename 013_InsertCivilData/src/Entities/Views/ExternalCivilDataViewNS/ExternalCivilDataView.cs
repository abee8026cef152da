/*
 * Opens the modal main window for external civil data and can reopen it later with the same view
 * model. Show creates a new view model and registers it with ViewModelManager. It links the view
 * model's close request to the window and the window's Closed event back to the view model, then
 * parents the window to Revit and positions it. Restart repeats this linking with the kept view
 * model and places the window at the Top and Left stored in it.
 */
using System.Windows;
using NordeZa.InterfaceTools.WindowTools;
using Autodesk.Revit.UI;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.View;
using ViewModelManager = InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.ViewModelManager;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS
{
    internal class ExternalCivilDataView : IExternalCivilDataView
    {
        #region fields

        /// <summary>
        /// Kept between calls so Restart can reuse it. It is null until Show has run, and in that
        /// case Restart does nothing.
        /// </summary>
        private ExternalCivilDataViewModel _mainViewModel;
        private UIApplication _uiApp;

        #endregion

        #region Constructors

        public ExternalCivilDataView()
        {
        }


        #endregion


        #region PublicMethods

        public void Show(UIApplication uiapp)
        {
            InitVariables(uiapp);
            _mainViewModel = new ExternalCivilDataViewModel(uiapp);
            ViewModelManager.Init(_mainViewModel);
            ExternalCivilDataWindow startView = new ExternalCivilDataWindow { DataContext = _mainViewModel };
            // The lambda captures this specific window, so a close request from the view model
            // closes the window it is shown in.
            _mainViewModel.CloseWindowEvent += () => startView.Close();
            // The view model is notified through OnWindowClose however the window closes,
            // including closes the user starts.
            startView.Closed += _mainViewModel.OnWindowClose;
            SetRevitAsFather(uiapp, startView);
            SetStartupLocation(uiapp, startView);
            // ShowDialog blocks until the window closes, so Show returns only after the user is
            // done.
            startView.ShowDialog();
        }
        
        #endregion


        #region PrivateMethods

        private void InitVariables(UIApplication uiapp)
        {
            _uiApp = uiapp;
        }

        private void SetStartupLocation(UIApplication uiapp, Window startView)
        {
            // WindowStartupLocation is set to Manual so WPF uses the Top and Left from
            // WindowProvider instead of its own placement.
            var location = WindowProvider.GetLocationPoint(uiapp);
            startView.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            startView.Top = location.Y;
            startView.Left = location.X;
        }

        private void SetRevitAsFather(UIApplication uiApplication, Window startView)
        {
            WindowProvider.SetRevitAsFather(startView,uiApplication);
        }

        public void Restart()
        {
            // Without a view model from an earlier Show, there is no state to restore, so nothing
            // is opened.
            if (_mainViewModel == null)
            {
                return;
            }
            ExternalCivilDataWindow startView = new ExternalCivilDataWindow { DataContext = _mainViewModel };
            _mainViewModel.CloseWindowEvent += () => startView.Close();
            startView.Closed += _mainViewModel.OnWindowClose;
            SetRevitAsFather(_uiApp, startView);
            // Top and Left are read from the view model, which allows the reopened window to
            // appear where the last one was.
            SetWindowStartUpLocationFromOldCoordinates(startView, _mainViewModel);
            startView.ShowDialog();
        }

        private void SetWindowStartUpLocationFromOldCoordinates(ExternalCivilDataWindow startView, ExternalCivilDataViewModel mainViewModel)
        {
            startView.WindowStartupLocation = WindowStartupLocation.Manual;
            startView.Top = mainViewModel.Top;
            startView.Left = mainViewModel.Left;
        }

        #endregion

    }
}

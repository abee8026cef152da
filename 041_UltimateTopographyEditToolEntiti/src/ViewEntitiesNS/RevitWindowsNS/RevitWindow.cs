/*
 * Creates, places, shows and closes the main tool window on top of Revit, and keeps its view model
 * and last position across reopenings. CreateAndShow runs in a fixed order: new window, Revit set
 * as owner, start location, view model, close hook, active flag, Show, registration with the view
 * model manager, and finally DataContext. In Normal start mode, the window is placed by the
 * location provider and gets a fresh view model. In Reset mode, it returns to the position saved
 * by Close and reuses the previous view model if one exists. Close must follow CreateAndShow,
 * since it reads the window's position.
 */
using System;
using Autodesk.Revit.UI;
using System.Windows;
using System.Windows.Interop;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.View;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.ViewModel;
using UltimateTopographyEditTool.Entities.WindowLocationProviderNS;
using Application = System.Windows.Application;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS
{
    class RevitWindow : IRevitWindow
    {
        private readonly IMainViewModelManager _mainViewModelManager;
        //injected
        private IWindowLocationProvider _windowLocationProvider;
        private readonly ICurrentState _currentState;

        private MainWindow _mainView;
        /// <summary>
        /// Written only by Close; until the first Close it stays at (0, 0), so a Reset before any
        /// Close places the window at the screen origin.
        /// </summary>
        private (double left, double top) _prevPoistion;
        /// <summary>
        /// Kept between windows so that a Reset reopening shows the same view model state.
        /// </summary>
        private MainViewModel _viewModel;

        //create and close
        public RevitWindow(IMainViewModelManager mainViewModelManager, 
            IWindowLocationProvider windowLocationProvider, ICurrentState currentState)
        {
            _mainViewModelManager = mainViewModelManager;
            this._windowLocationProvider = windowLocationProvider;
            this._currentState = currentState;
        }

        public void CreateAndShow(UIApplication uiapp)
        {
            _mainView = new MainWindow();
            SetRevitAsFather(_mainView, uiapp);
            SetStartupLocation(_mainView, uiapp);

            // Normal start, or a first opening with no view model yet, builds a new view model;
            // otherwise Reset keeps the previous one.
            this._viewModel =
                (_currentState.StartMode.Equals(StartMode.Normal) || this._viewModel == null)
                    ? new MainViewModel(uiapp.ActiveUIDocument.Document)
                    : this._viewModel;
            // The lambda reads the _mainView field when the event fires, so it closes whichever
            // window the field holds at that moment.
            _viewModel.CloseEvent += () => _mainView.Close();

            // Set before Show; MainWindow_OnClosed clears it again.
            IoC.IoCContainer.CurrentState.IsMainWindowActive = true;
            _mainView.Show();

            _mainViewModelManager.Set(_viewModel);

            _mainView.DataContext = _viewModel;
        }

        public void Activate()
        {
            _mainView?.Activate();
        }
        public void Close()
        {
            // Saving the position before closing lets SetPrevLocation put a Reset reopening at the
            // same spot.
            _prevPoistion = (_mainView.Left, _mainView.Top);
            _mainView.Close();

        }

        public IntPtr GetHandle()
        {
            // WindowInteropHelper returns IntPtr.Zero if the window has no native handle yet.
            return new WindowInteropHelper(_mainView).Handle;
        }

        public System.Drawing.Point GetLocationPoint()
        {
            // The int casts truncate, so a Left of 120.7 gives X = 120.
            return new System.Drawing.Point((int)_mainView.Left, (int)_mainView.Top);
        }


        private void SetRevitAsFather(MainWindow mainView, UIApplication uiapp)
        {
            _windowLocationProvider.SetRevitAsFather(mainView, uiapp);
        }

        private void SetStartupLocation(MainWindow mainView, UIApplication uiapp)
        {
            // Only Normal and Reset are handled; any other start mode throws before the view model
            // is built.
            switch (_currentState.StartMode)
            {
                case StartMode.Normal:
                    SetIniLocation(mainView, uiapp);
                    break;
                case StartMode.Reset:
                    SetPrevLocation(mainView);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void SetPrevLocation(MainWindow mainView)
        {
            mainView.WindowStartupLocation = WindowStartupLocation.Manual;
            mainView.Left = _prevPoistion.left;
            mainView.Top = _prevPoistion.top;
        }
        private void SetIniLocation(MainWindow mainView, UIApplication uiapp)
        {
            // The provider computes the initial point from the Revit application; Manual startup
            // is required, or WPF would ignore Left and Top.
            var locationPoint = _windowLocationProvider.GetLocationPoint(uiapp);

            mainView.WindowStartupLocation = WindowStartupLocation.Manual;
            mainView.Left = locationPoint.X;
            mainView.Top = locationPoint.Y;
        }
    }
}

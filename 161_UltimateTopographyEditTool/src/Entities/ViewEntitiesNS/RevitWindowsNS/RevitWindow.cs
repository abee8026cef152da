/*
 * Opens the tool's main window as a child of the Revit window and places it. It binds a view model
 * to the window and registers that view model with the view-model manager. Between openings it
 * keeps the last window, view model and the position saved by Close, so a later XAMLTestMode
 * opening reuses them. CreateAndShow has to run before Close, GetHandle or GetLocationPoint,
 * because these read the window it creates. Placement depends on the current StartMode: FromRevit
 * asks the location provider for a point, XAMLTestMode restores the saved position, and any other
 * mode throws.
 */
using System;
using Autodesk.Revit.UI;
using System.Windows.Interop;
using System.Windows;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.View;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.ViewModel;
using UltimateTopographyEditTool.Entities.WindowLocationProviderNS;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS
{
    internal class RevitWindow : IRevitWindow
    {
        private readonly IMainViewModelManager _mainViewModelManager;
        private IWindowLocationProvider _windowLocationProvider;
        private readonly ICurrentState _currentState;
        private MainWindow _mainView;
        /// <summary>
        /// Holds (Left, Top) as saved by Close. It stays (0, 0) until the first Close, so an
        /// XAMLTestMode opening before then places the window at the top-left corner.
        /// </summary>
        private (double, double) _prevPoistion;
        private MainViewModel _viewModel;

        public RevitWindow(IMainViewModelManager mainViewModelManager, IWindowLocationProvider windowLocationProvider,
            ICurrentState currentState)
        {
            _mainViewModelManager = mainViewModelManager;
            _windowLocationProvider = windowLocationProvider;
            _currentState = currentState;
        }

        public void CreateAndShow(UIApplication uiapp)
        {
            _mainView = new MainWindow();
            // The parent and the location are both set before Show, so the window first appears
            // already owned by Revit and in its final place.
            SetRevitAsFather(_mainView, uiapp);
            SetStartupLocation(_mainView, uiapp);

            // FromRevit, or a first opening with no view model yet, builds a new view model from
            // the active document; otherwise in XAMLTestMode the one from the previous opening is
            // reused, so the window comes back with the same state.
            _viewModel = _currentState.StartMode == StartMode.FromRevit || _viewModel == null ? new MainViewModel(uiapp.ActiveUIDocument.Document) : _viewModel;

            _mainView.DataContext = _viewModel;
            _mainViewModelManager.Set(_viewModel);
            // Closing is triggered by the view model raising CloseEvent, which closes whichever
            // window this opening created.
            _viewModel.CloseEvent += () => _mainView.Close();
            _mainView.Show();
            // This sets the flag that MainWindow clears again in its Closed handler.
            IoC.IoCContainer.CurrentState.IsMainWindowActive = true;
        }

        /// <summary>
        /// Does nothing when no window has been created yet.
        /// </summary>
        public void Activate() => _mainView?.Activate();
        public void Close()
        {
            // The position is saved before closing, so SetPrevLocation can put the next
            // XAMLTestMode window in the same place.
            _prevPoistion = new(_mainView.Left, _mainView.Top);
            _mainView.Close();
        }

        /// <summary>
        /// Returns zero while the window has no Win32 handle, for example before Show.
        /// </summary>
        public nint GetHandle() => new WindowInteropHelper(_mainView).Handle;

        /// <summary>
        /// The casts truncate, so a Left of 120.7 gives an X of 120.
        /// </summary>
        public System.Drawing.Point GetLocationPoint() =>
            new((int)_mainView.Left, (int)_mainView.Top);

        private void SetRevitAsFather(MainWindow mainView, UIApplication uiapp) => 
            _windowLocationProvider.SetRevitAsFather(mainView, uiapp);

        private void SetStartupLocation(MainWindow mainView, UIApplication uiapp)
        {
            switch (_currentState.StartMode)
            {
                case StartMode.FromRevit:
                    SetIniLocation(mainView, uiapp);
                    break;
                case StartMode.XAMLTestMode:
                    SetPrevLocation(mainView);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void SetPrevLocation(MainWindow mainView)
        {
            // Manual placement is needed for the Top and Left values to take effect instead of
            // WPF's own startup placement.
            mainView.WindowStartupLocation = WindowStartupLocation.Manual;
            mainView.Top = _prevPoistion.Item2;
            mainView.Left = _prevPoistion.Item1;
        }

        private void SetIniLocation(MainWindow mainView, UIApplication uiapp)
        {
            var loc = _windowLocationProvider.GetLocationPoint(uiapp);
            mainView.WindowStartupLocation = WindowStartupLocation.Manual;
            mainView.Left = loc.X;
            mainView.Top = loc.Y;
        }
    }
}

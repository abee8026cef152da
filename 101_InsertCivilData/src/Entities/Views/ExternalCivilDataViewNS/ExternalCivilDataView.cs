/*
 * Opens the main external civil data window as a modal child of Revit and can reopen it later with
 * the same view model. Show creates the view model and registers it with ViewModelManager. It then
 * connects the view model's close request to the window and the window's Closed event back to the
 * view model, and places the window at a point from WindowProvider. Restart repeats that wiring
 * for a new window but keeps the earlier view model and its saved Top and Left, so state and
 * position carry over.
 */
using System.Windows;
using System.Windows.Forms;
using NordeZa.InterfaceTools.WindowTools;
using Autodesk.Revit.UI;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.View;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using Point = System.Drawing.Point;
using Window = System.Windows.Window;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS;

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
        InitViewModel();
        // Registered before the window exists, so code that goes through ViewModelManager reaches
        // this view model.
        ViewModelManager.Init(_mainViewModel);
        ExternalCivilDataWindow startView = new()
        {
            DataContext = _mainViewModel
        };
        // The view model closes the window by raising CloseWindowEvent, and Closed lets it react
        // once the window is gone.
        _mainViewModel.CloseWindowEvent += delegate { startView.Close(); };
        startView.Closed += _mainViewModel.OnWindowClose;
        SetRevitAsFather(uiapp, startView);
        SetStartupLocation(uiapp, startView);
        startView.ShowDialog();
    }

    private void InitViewModel()
    {
        _mainViewModel = new ExternalCivilDataViewModel(_uiApp);
    }

    private void InitVariables(UIApplication uiapp)
    {
        _uiApp = uiapp;
    }

    private void SetStartupLocation(UIApplication uiapp, Window startView)
    {
        Point point = WindowProvider.GetLocationPoint(uiapp);
        // Manual startup location is required, otherwise WPF ignores the Top and Left set below.
        startView.WindowStartupLocation = WindowStartupLocation.Manual;
        startView.Top = point.Y;
        startView.Left = point.X;
    }

    private void SetRevitAsFather(UIApplication uiApplication, Window startView)
    {
        WindowProvider.SetRevitAsFather(startView, uiApplication);
    }

    public void Restart()
    {
        // Without an earlier Show there is no view model to reuse, so nothing is opened.
        if (_mainViewModel == null) return;
        var startView = new ExternalCivilDataWindow
        {
            DataContext = _mainViewModel
        };
        _mainViewModel.CloseWindowEvent += delegate { startView.Close(); };
        startView.Closed += _mainViewModel.OnWindowClose;
        SetRevitAsFather(_uiApp, startView);
        SetWindowStartUpLocationFromOldCoordinates(startView, _mainViewModel);
        startView.ShowDialog();
    }

    private void SetWindowStartUpLocationFromOldCoordinates(ExternalCivilDataWindow startView,
        ExternalCivilDataViewModel mainViewModel)
    {
        startView.WindowStartupLocation = WindowStartupLocation.Manual;
        startView.Top = mainViewModel.Top;
        startView.Left = mainViewModel.Left;
    }
}

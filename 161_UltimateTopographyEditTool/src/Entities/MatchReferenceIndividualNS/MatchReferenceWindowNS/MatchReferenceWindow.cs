/*
 * Opens the match-reference window modelessly over Revit. It is bound to the upper view model for
 * the MatchReferenceSurface mode. While it is open, the shared current state marks the main window
 * as inactive, and the window's Closed handler sets it back. The window is owned by Revit's main
 * window handle and placed at the location the window location provider gives.
 */
using Autodesk.Revit.UI;
using System.Windows;
using System.Windows.Interop;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.MatchReferenceIndividualNS.MatchReferenceWindowNS.MVVM.View;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;
using UltimateTopographyEditTool.Entities.WindowLocationProviderNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.MatchReferenceIndividualNS.MatchReferenceWindowNS;

internal class MatchReferenceWindow : IMatchReferenceWindow
{
    #region Private Fields

    private readonly IViewModelManager _viewModelManager;
    private readonly ICurrentState _currentState;
    /// <summary>
    /// Assigned only in Show, so Close must not be called before Show. A later Show replaces the
    /// reference.
    /// </summary>
    private MatchReferenceSeparateWindow _view;

    #endregion

    #region ' Constructors

    public MatchReferenceWindow(IViewModelManager viewModelManager, ICurrentState currentState)
    {
        _viewModelManager = viewModelManager;
        _currentState = currentState;
    }

    #endregion

    #region Public Methods

    public void Show(UIApplication uiApplication)
    {
        var viewModel =
            _viewModelManager.GetViewModel(MainMode.MatchReferenceSurface).uppperViewModel;
            
        _view = new MatchReferenceSeparateWindow {DataContext = viewModel};

        // Show returns at once, so Revit stays usable while the window is open.
        _view.Show();
        
        // Making Revit's main window the owner keeps this window above Revit and minimises it
        // along with Revit.
        SetRevitAsFather(_view, uiApplication);
                
        _currentState.IsMainWindowActive = false;
        
        // Runs after the window is shown, so setting Left and Top moves a window that is already
        // visible.
        SetIniPosition(_view, uiApplication);
    }

    public void Close()
        =>_view.Close();

    #endregion

    #region Private Methods

    private void SetIniPosition(MatchReferenceSeparateWindow view, UIApplication uiApplication)
    {
        var iniPoint = IoCContainer.ResolveMain<IWindowLocationProvider>().GetLocationPoint(uiApplication);
        view.Left = iniPoint.X;
        view.WindowStartupLocation = WindowStartupLocation.Manual;
        view.Top = iniPoint.Y;
    }
        
    private void SetRevitAsFather(MatchReferenceSeparateWindow view, UIApplication uiApp)
    {
        new WindowInteropHelper(view).Owner = uiApp.MainWindowHandle;
    }

    #endregion     
}

/*
 * Opens the match-reference view as a modeless WPF window owned by the Revit main window. Show
 * takes the view model for MainMode.MatchReference and builds the view with it as the DataContext.
 * It sets the owner and the start position before showing the window, then marks the main window
 * as active in the shared current state. The view's Closed handler clears that flag again.
 */
using System.Drawing;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.MatchReferenceIndividualNS.MatchReferenceWindowNS.MVVM.View;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;
using UltimateTopographyEditTool.Entities.WindowLocationProviderNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.MatchReferenceIndividualNS.MatchReferenceWindowNS
{
    internal class MatchReferenceWindow : IMatchReferenceWindow
    {
        private readonly IViewModelManager _viewModelManager;
        private readonly ICurrentState _currentState;

        /// <summary>
        /// Assigned only by Show, and each call replaces it, so calling Close before Show hits a
        /// null reference.
        /// </summary>
        private MatchReferenceSeparateWindow _view;

        public MatchReferenceWindow(IViewModelManager viewModelManager, ICurrentState currentState)
        {
            _viewModelManager = viewModelManager;
            _currentState = currentState;
        }
        
        public void Show(UIApplication uiApplication)
        {
            // Only the first item of the returned tuple is used.
            var viewModel = _viewModelManager.GetViewModel(MainMode.MatchReference).Item1;
            
            _view = new MatchReferenceSeparateWindow {DataContext = viewModel};
            // The owner is set before Show, so the window opens already tied to Revit.
            SetRevitAsFather(_view, uiApplication);
            SetIniPosition(_view, uiApplication);
            _view.Show();

            _currentState.IsMainWindowActive = true;
        }
        
        public void Close()
        {
            _view.Close();
        }
        
        private void SetIniPosition(MatchReferenceSeparateWindow view, UIApplication uiApplication)
        {
            Point newLocation = IoCContainer.ResolveMain<IWindowLocationProvider>().GetLocationPoint(uiApplication);
            
            // Manual placement is needed for the Left and Top values below to be used instead of
            // the default startup position.
            view.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            view.Left = newLocation.X;
            view.Top = newLocation.Y;
        }
        
        private void SetRevitAsFather(MatchReferenceSeparateWindow view, UIApplication uiApp)
        {
            // Revit's main window is a Win32 handle rather than a WPF Window, so the owner is set
            // through the interop helper.
            var hwndSource = new System.Windows.Interop.WindowInteropHelper(view);

            hwndSource.Owner = uiApp.MainWindowHandle;
        }
    }
}

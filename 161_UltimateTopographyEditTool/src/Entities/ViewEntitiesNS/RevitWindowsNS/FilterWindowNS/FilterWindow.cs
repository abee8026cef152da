/*
 * Builds the filter dialog with a view model bound to the given Revit application, makes Revit's
 * main window its owner, centers it on screen, and then shows it modally. Owner and position are
 * set before the dialog opens, and Show returns only after the dialog closes.
 */
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.FilterWindowNS.MVVM.View;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.FilterWindowNS.MVVM.ViewModel;
namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.FilterWindowNS
{
    internal class FilterWindow : IFilterWindow
    {
        public void Show(UIApplication uiApplication)
        {
            FilterWindowView view;
            FilterWindowViewModel viewModel = new FilterWindowViewModel(uiApplication);

            view = new FilterWindowView() { DataContext = viewModel };

            SetRevitAsFather(view, uiApplication);
            SetStartUpLocation(view);

            // ShowDialog blocks here until the user closes the dialog.
            view.ShowDialog();
        }

        private void SetRevitAsFather(Window view, UIApplication uiApplication)
        {
            // Setting Owner through WindowInteropHelper ties the WPF window to Revit's native main
            // window handle, because Revit's main window is not a WPF Window.
            var hWndSource = new WindowInteropHelper(view) { Owner = uiApplication.MainWindowHandle };
        }

        private void SetStartUpLocation(Window view)
        {
            view.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
    }
}

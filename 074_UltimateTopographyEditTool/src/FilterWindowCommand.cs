/*
 * Opens the filter window as a modal dialog for the active Revit document. It binds a new view
 * model on that document to a new view, makes the current process's main window its owner, and
 * centers it on that owner before ShowDialog blocks.
 */
using System.Diagnostics;
using System.Windows;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.FilterWindowNS.MVVM.View;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class FilterWindowCommand : IAppInitializer
{
    public void Initialize(UIApplication i)
    {           
        var vm = new FilterViewModel(i.ActiveUIDocument.Document);
        var w = new FilterWindowView
        {
            DataContext = vm,
        };
        // The owner is set before CenterOwner is chosen and the dialog shown, so the window has an
        // owner to center on.
        SetRevitAsFather(w, i);
        SetCenterPosition(w);
        w.ShowDialog();
    }

    private void SetRevitAsFather(Window i, UIApplication x)
    {
        var helper = new System.Windows.Interop.WindowInteropHelper(i);
        helper.Owner = Process.GetCurrentProcess().MainWindowHandle;
    }
    private void SetCenterPosition(Window i)
    {
        i.WindowStartupLocation = WindowStartupLocation.CenterOwner;
    }
}

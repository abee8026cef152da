using System.Windows;

namespace ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.RenameVIewNS.MVVM.View
{
    /// <summary>
    /// The window that names or renames a scheme. Its layout is not in the first commit: the window
    /// is built in code, bound to its view model, and refreshing it closes it.
    /// </summary>
    public class RenameWindow : Window, IRefreshCommand
    {
        void IRefreshCommand.Execute()
        {
            Close();
        }
    }
}

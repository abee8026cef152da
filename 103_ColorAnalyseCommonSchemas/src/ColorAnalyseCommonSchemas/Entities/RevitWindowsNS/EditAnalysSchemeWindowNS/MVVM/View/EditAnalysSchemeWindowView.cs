using System.Windows;

namespace ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.EditAnalysSchemeWindowNS.MVVM.View
{
    /// <summary>
    /// The window that edits the analysis schemes. Its layout is not in the first commit: the
    /// window is built in code, bound to its view model, and refreshing it closes it.
    /// </summary>
    public class EditAnalysSchemeWindowView : Window, IRefreshCommand
    {
        void IRefreshCommand.Execute()
        {
            Close();
        }
    }
}

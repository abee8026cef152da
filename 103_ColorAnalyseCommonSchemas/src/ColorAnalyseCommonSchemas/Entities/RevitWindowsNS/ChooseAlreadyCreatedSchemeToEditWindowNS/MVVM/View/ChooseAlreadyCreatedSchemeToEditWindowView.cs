using System.Windows;

namespace ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.ChooseAlreadyCreatedSchemeToEditWindowNS.MVVM.View
{
    /// <summary>
    /// The window that lists the analyses already made, to edit one or make a new one. Its layout
    /// is not in the first commit: the window is built in code, bound to its view model, and
    /// refreshing it closes it.
    /// </summary>
    public class ChooseAlreadyCreatedSchemeToEditWindowView : Window, IRefreshCommand
    {
        void IRefreshCommand.Execute()
        {
            Close();
        }
    }
}

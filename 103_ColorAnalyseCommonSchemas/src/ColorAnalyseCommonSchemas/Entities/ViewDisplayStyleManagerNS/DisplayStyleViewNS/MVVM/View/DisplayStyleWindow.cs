using System.Windows;

namespace ColorAnalyseCommonSchemas.Entities.ViewDisplayStyleManagerNS.DisplayStyleViewNS.MVVM.View
{
    /// <summary>
    /// The window that asks before the view's display style is changed. Its layout is not in the
    /// first commit: the window is built in code, bound to its view model, and refreshing it closes
    /// it.
    /// </summary>
    public class DisplayStyleWindow : Window, IRefreshCommand
    {
        void IRefreshCommand.Execute()
        {
            Close();
        }
    }
}

using System.Windows;

namespace ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.OpenFloorPlanViewNS.MVVM.View
{
    /// <summary>
    /// The window that asks before an analysis runs on a floor plan. Its layout is not in the first
    /// commit: the window is built in code, bound to its view model, and refreshing it closes it.
    /// </summary>
    public class OpenFloorPlanWindow : Window, IRefreshCommand
    {
        void IRefreshCommand.Execute()
        {
            Close();
        }
    }
}

using System.Windows.Controls;

namespace DisperseElementsNew.MVVM.UserControls.Panels.CreateNewMode
{
    /// <summary>
    /// The panel of the create-new mode: pick the host areas of a new group; its view model is its DataContext.
    /// </summary>
    public class CreateNewModePanel : UserControl
    {
    }
}

using System.Windows.Controls;

namespace DisperseElementsNew.MVVM.UserControls.Panels.EditAreaMode
{
    /// <summary>
    /// The panel of the edit-area mode: add or remove the host areas of the group; its view model is its DataContext.
    /// </summary>
    public class EditAreaModePanel : UserControl
    {
    }
}

using System.Windows.Controls;

namespace DisperseElementsNew.MVVM.UserControls.Panels.DefaultMode
{
    /// <summary>
    /// The panel of the default mode: pick a placed group to edit, or create a new one; its view model is its DataContext.
    /// </summary>
    public class DefaultModePanel : UserControl
    {
    }
}

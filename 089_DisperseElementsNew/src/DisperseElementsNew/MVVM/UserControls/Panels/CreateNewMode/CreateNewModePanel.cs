using System.Windows.Controls;
using DisperseElementsNew.Properties;

namespace DisperseElementsNew.MVVM.UserControls.Panels.CreateNewMode
{
    /// <summary>
    /// The panel of the create-new mode: pick the host areas of a new group, then Next (the view
    /// model's NextCommand) takes them into group editing; its view model is its DataContext.
    /// </summary>
    public class CreateNewModePanel : UserControl
    {
        public CreateNewModePanel()
        {
            var next = new Button { Content = LocalizedStrings.btnNext };
            next.SetBinding(Button.CommandProperty, "NextCommand");
            Content = next;
        }
    }
}

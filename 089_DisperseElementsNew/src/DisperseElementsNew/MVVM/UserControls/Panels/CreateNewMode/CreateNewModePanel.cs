using System.Windows.Controls;
using DisperseElementsNew.Properties;

namespace DisperseElementsNew.MVVM.UserControls.Panels.CreateNewMode
{
    /// <summary>
    /// The panel of the create-new mode: the allow-vertical-faces check, and, once the host areas
    /// of a new group are picked, Next (the view model's NextCommand) takes them into group
    /// editing; its view model is its DataContext.
    /// </summary>
    public class CreateNewModePanel : UserControl
    {
        public CreateNewModePanel()
        {
            var next = new Button { Content = LocalizedStrings.btnNext };
            next.SetBinding(Button.CommandProperty, "NextCommand");
            var verticalFaces = new CheckBox { Content = LocalizedStrings.cbAllowVerticalFaces };
            verticalFaces.SetBinding(CheckBox.IsCheckedProperty, "IsAllowVerticalFaces");
            Content = new StackPanel { Children = { verticalFaces, next } };
        }
    }
}

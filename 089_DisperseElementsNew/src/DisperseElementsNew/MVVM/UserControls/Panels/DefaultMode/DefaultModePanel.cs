using System.Windows.Controls;
using DisperseElementsNew.Properties;

namespace DisperseElementsNew.MVVM.UserControls.Panels.DefaultMode
{
    /// <summary>
    /// The panel of the default mode: pick a placed group to edit, or create a new one (the view
    /// model's CreateNewCommand); its view model is its DataContext.
    /// </summary>
    public class DefaultModePanel : UserControl
    {
        public DefaultModePanel()
        {
            var createNew = new Button { Content = LocalizedStrings.btnCreateNew };
            createNew.SetBinding(Button.CommandProperty, "CreateNewCommand");
            Content = createNew;
        }
    }
}

using System.Windows.Controls;

namespace DisperseElementsNew.MVVM.UserControls.Panels.EditAssemblyMode
{
    /// <summary>
    /// The panel shown when a placed group is picked: its button takes the group into edit mode
    /// (the view model's SelectAssemblyCommand); it is enabled only while a group is picked.
    /// </summary>
    public class SelectAssemblyModePanel : UserControl
    {
        public Button SelectButton;

        public SelectAssemblyModePanel()
        {
            SelectButton = new Button { IsEnabled = false };
            SelectButton.SetBinding(Button.CommandProperty, "SelectAssemblyCommand");
            Content = SelectButton;
        }
    }
}

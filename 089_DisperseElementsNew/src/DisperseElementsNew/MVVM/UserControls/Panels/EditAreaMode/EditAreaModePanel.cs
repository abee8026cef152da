using System.Windows.Controls;

namespace DisperseElementsNew.MVVM.UserControls.Panels.EditAreaMode
{
    /// <summary>
    /// The panel of the edit-area mode: add or remove the host areas of the group; its button (the
    /// view model's EditAreaCommand, captioned by its ButtonText) starts the pick and confirms it;
    /// its view model is its DataContext.
    /// </summary>
    public class EditAreaModePanel : UserControl
    {
        public EditAreaModePanel()
        {
            var editArea = new Button();
            editArea.SetBinding(Button.CommandProperty, "EditAreaCommand");
            editArea.SetBinding(ContentControl.ContentProperty, "ButtonText");
            Content = editArea;
        }
    }
}

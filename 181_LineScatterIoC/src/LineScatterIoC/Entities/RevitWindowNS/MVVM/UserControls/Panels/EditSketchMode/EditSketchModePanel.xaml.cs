/*
 * Code-behind for the EditSketchModePanel XAML control; its constructor only loads the markup.
 */
namespace LineScatterIoC.Entities.RevitWindowNS.MVVM.UserControls.Panels.EditSketchMode
{
    /// Interaction logic for EditSketchodePanel.xaml
    /// <inheritdoc />
    public partial class EditSketchModePanel
    {
        public EditSketchModePanel()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace ModifyTopography.UI.Controls.EditModeButtons
{
    /// <summary>
    /// Sculpturing Mode Button, inherits User Control class
    /// </summary>
    public partial class SculpturingModeButton : UserControl
    {
        public SculpturingModeButton()
        {
            // InitializeComponent loads the XAML and sets public btnCommand and nameButton.
            this.InitializeComponent();
        }
    }
}

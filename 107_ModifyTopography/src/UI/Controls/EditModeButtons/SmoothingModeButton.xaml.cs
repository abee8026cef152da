using System.Windows.Controls;

namespace ModifyTopography.UI.Controls.EditModeButtons
{
    /// <summary>
    /// Smoothing Mode Button Class, inherits User Control class
    /// </summary>
    public partial class SmoothingModeButton : UserControl
    {
        public SmoothingModeButton()
        {
            // InitializeComponent loads the XAML and sets public btnCommand and nameButton.
            this.InitializeComponent();
        }
    }
}

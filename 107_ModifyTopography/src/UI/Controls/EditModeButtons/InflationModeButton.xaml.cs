using System.Windows.Controls;

namespace ModifyTopography.UI.Controls.EditModeButtons
{
    /// <summary>
    /// Inflation Mode Button Class, inherits User Control class
    /// </summary>
    public partial class InflationModeButton : UserControl
    {
        public InflationModeButton()
        {
            // InitializeComponent loads the XAML and sets public btnCommand and nameButton.
            this.InitializeComponent();
        }
    }
}

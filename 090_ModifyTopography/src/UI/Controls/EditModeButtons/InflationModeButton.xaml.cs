/*
 * Code-behind for a WPF user control used as the inflation edit-mode button; its constructor only
 * loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace ModifyTopography.UI.Controls.EditModeButtons
{
    /// <summary>
    /// Interaction logic for InflationModeButton.xaml
    /// </summary>
    public partial class InflationModeButton : UserControl
    {
        public InflationModeButton()
        {
            InitializeComponent();
        }
    }
}

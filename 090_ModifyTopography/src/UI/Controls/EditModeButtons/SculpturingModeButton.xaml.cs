/*
 * Code-behind for a WPF user control used as the sculpturing edit-mode button; its constructor
 * only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace ModifyTopography.UI.Controls.EditModeButtons
{
    /// <summary>
    /// Interaction logic for SculpturingModeButton.xaml
    /// </summary>
    public partial class SculpturingModeButton : UserControl
    {
        public SculpturingModeButton()
        {
            InitializeComponent();
        }
    }
}

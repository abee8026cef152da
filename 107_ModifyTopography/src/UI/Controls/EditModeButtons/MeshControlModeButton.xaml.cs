/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ModifyTopography.UI.Controls.EditModeButtons
{
    /// <summary>
    /// Interaction logic for MeshControlModeButton.xaml
    /// </summary>
    public partial class MeshControlModeButton : UserControl
    {
        public MeshControlModeButton()
        {
            this.InitializeComponent();
        }
    }
}

/*
 * Code-behind for a WPF user control used as the mesh-control edit-mode button; its constructor
 * only loads the XAML layout.
 */
using System.Windows;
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
            InitializeComponent();
        }
    }
}

/*
 * Code-behind with no logic of its own: the constructor only loads the panel's XAML layout.
 */
using System.Windows.Controls;

namespace ModifyTopography.UI.EditModePanels
{
    public partial class MeshControlEditPanelDisabled : UserControl
    {
        public MeshControlEditPanelDisabled()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind that only loads the XAML layout of the downward add-faces panel.
 */
using System.Windows.Controls;
using UserControl = System.Windows.Controls.UserControl;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddFaces.Down
{
    public partial class AddFacesDownView : UserControl
    {
        public AddFacesDownView()
        {
            InitializeComponent();
        }
    }
}

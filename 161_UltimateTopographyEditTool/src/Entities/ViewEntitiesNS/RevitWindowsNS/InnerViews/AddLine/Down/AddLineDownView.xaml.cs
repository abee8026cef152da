/*
 * Code-behind that only loads the XAML layout of the downward add-line panel.
 */
using System.Windows.Controls;
using UserControl = System.Windows.Controls.UserControl;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddLine.Down
{
    public partial class AddLineDownView : UserControl
    {
        public AddLineDownView()
        {
            InitializeComponent();
        }
    }
}

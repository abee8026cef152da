/*
 * Code-behind for a WPF user control that only loads its XAML layout.
 */
using System.Windows.Controls;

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

/*
 * Code-behind for the downward add-line view; it only loads its XAML.
 */
namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddLine.Down
{
    public partial class AddLineDownView
    {
        public AddLineDownView()
        {
            InitializeComponent();
        }
    }
}

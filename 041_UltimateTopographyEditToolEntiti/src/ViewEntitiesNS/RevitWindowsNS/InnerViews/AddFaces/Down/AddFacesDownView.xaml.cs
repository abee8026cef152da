/*
 * Code-behind for the downward add-faces view; it only loads its XAML.
 */
namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddFaces.Down
{
    public partial class AddFacesDownView
    {
        public AddFacesDownView()
        {
            InitializeComponent();
        }
    }
}

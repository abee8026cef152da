/*
 * Code-behind for a XAML UserControl whose constructor only loads its markup through
 * InitializeComponent.
 */
using System.Windows.Controls;
namespace ImportList.UI.Views.DataBaseView.Images
{
    public partial class freezeImage : UserControl
    {
        public freezeImage()
        {
            this.InitializeComponent();
        }
    }
}

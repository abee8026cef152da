/*
 * Code-behind for a XAML UserControl that does nothing beyond loading its markup with
 * InitializeComponent.
 */
using System.Windows.Controls;
namespace ImportList.UI.Views.DataBaseView.Images
{
    public partial class searchImage : UserControl
    {
        public searchImage()
        {
            this.InitializeComponent();
        }
    }
}

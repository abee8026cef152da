/*
 * Code-behind for a XAML UserControl whose only work is loading its markup through
 * InitializeComponent.
 */
using System.Windows.Controls;
namespace ImportList.UI.Views.DataBaseView.Images
{
    public partial class sortDisabledImage : UserControl
    {
        public sortDisabledImage()
        {
            this.InitializeComponent();
        }
    }
}

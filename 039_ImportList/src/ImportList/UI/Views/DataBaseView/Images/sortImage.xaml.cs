/*
 * Code-behind for a XAML UserControl; its constructor loads the markup with InitializeComponent
 * and nothing else.
 */
using System.Windows.Controls;
namespace ImportList.UI.Views.DataBaseView.Images
{
    public partial class sortImage : UserControl
    {
        public sortImage()
        {
            this.InitializeComponent();
        }
    }
}

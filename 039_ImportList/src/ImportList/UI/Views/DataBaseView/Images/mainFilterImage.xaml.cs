/*
 * Code-behind for a XAML UserControl; the constructor just calls InitializeComponent to load the
 * markup.
 */
using System.Windows.Controls;
namespace ImportList.UI.Views.DataBaseView.Images
{
    public partial class mainFilterImage : UserControl
    {
        public mainFilterImage()
        {
            this.InitializeComponent();
        }
    }
}

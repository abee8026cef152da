/*
 * Code-behind for a filter image control; its constructor only loads the XAML content through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ImportList.UI.Views.DataBaseView.Images
{
    /// <summary>
    ///     Interaction logic for filterDisabledImage.xaml
    /// </summary>
    public partial class filterDisabledImage : UserControl
    {
        public filterDisabledImage()
        {
            InitializeComponent();
        }
    }
}

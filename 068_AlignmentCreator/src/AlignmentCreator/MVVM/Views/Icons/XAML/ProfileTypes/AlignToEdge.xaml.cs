/*
 * Code-behind for a XAML icon control; its constructor only loads the icon's markup via
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlignmentCreator.MVVM.Views.Icons.XAML.ProfileTypes
{
    /// <summary>
    /// Interaction logic for AlignToEdge.xaml
    /// </summary>
    public partial class AlignToEdge : UserControl
    {
        public AlignToEdge()
        {
            InitializeComponent();
        }
    }
}

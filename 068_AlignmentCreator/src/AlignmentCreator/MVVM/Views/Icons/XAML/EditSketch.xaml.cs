/*
 * Code-behind for an icon drawn in XAML; the constructor just builds the markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlignmentCreator.MVVM.Views.Icons.XAML
{
    /// <summary>
    /// Interaction logic for EditSketch.xaml
    /// </summary>
    public partial class EditSketch : UserControl
    {
        public EditSketch()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a XAML icon control; its constructor only loads the icon's markup via
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlignmentCreator.MVVM.Views.Icons.XAML
{
    /// <summary>
    /// Interaction logic for AddVertexPoint.xaml
    /// </summary>
    public partial class AddVertexPoint : UserControl
    {
        public AddVertexPoint()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for an icon drawn in XAML; the constructor just builds the markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlignmentCreator.MVVM.Views.Icons.XAML
{
    /// <summary>
    /// Interaction logic for RemovePoint.xaml
    /// </summary>
    public partial class RemovePoint : UserControl
    {
        public RemovePoint()
        {
            InitializeComponent();
        }
    }
}

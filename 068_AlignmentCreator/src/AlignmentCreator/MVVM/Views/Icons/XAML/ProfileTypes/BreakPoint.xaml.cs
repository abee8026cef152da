/*
 * Code-behind for a XAML icon control; its constructor only loads the icon's markup via
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlignmentCreator.MVVM.Views.Icons.XAML.ProfileTypes
{
    /// <summary>
    /// Interaction logic for BreakPoint.xaml
    /// </summary>
    public partial class BreakPoint : UserControl
    {
        public BreakPoint()
        {
            InitializeComponent();
        }
    }
}

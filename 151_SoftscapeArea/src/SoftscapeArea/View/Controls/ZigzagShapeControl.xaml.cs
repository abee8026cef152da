/*
 * Code-behind for a XAML user control, whose constructor only loads its markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace SoftscapeArea.View.Controls
{
    /// <summary>
    /// Interaction logic for ZigzagShapeControl.xaml
    /// </summary>
    public partial class ZigzagShapeControl : UserControl
    {
        public ZigzagShapeControl()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind that only loads this control's XAML-defined layout.
 */
using System.Windows.Controls;

namespace SoftscapeArea.View.Controls
{
    public partial class CloudInsideShapeControl : UserControl
    {
        public CloudInsideShapeControl()
        {
            InitializeComponent();
        }
    }
}

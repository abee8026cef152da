/*
 * User control code-behind; InitializeComponent builds everything declared in its XAML.
 */
using System.Windows.Controls;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.View.AdditionalViews
{
    public partial class RotateAdditionalView : UserControl
    {
        public RotateAdditionalView()
        {
            InitializeComponent();
        }
    }
}

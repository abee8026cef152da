/*
 * Code-behind that only calls InitializeComponent to build the XAML-defined control.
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

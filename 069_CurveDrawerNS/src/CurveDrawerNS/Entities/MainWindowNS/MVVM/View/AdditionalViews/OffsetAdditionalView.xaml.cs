/*
 * Code-behind whose only work is loading this control's XAML via InitializeComponent.
 */
using System.Windows.Controls;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.View.AdditionalViews
{
    public partial class OffsetAdditionalView : UserControl
    {
        public OffsetAdditionalView()
        {
            InitializeComponent();
        }
    }
}

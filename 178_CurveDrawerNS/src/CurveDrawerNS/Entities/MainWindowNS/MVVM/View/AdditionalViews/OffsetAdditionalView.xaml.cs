/*
 * Code-behind that only runs InitializeComponent to build this control's XAML content.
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

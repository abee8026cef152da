/*
 * Code-behind whose only work is loading the control's XAML layout via InitializeComponent.
 */
using System.Windows.Controls;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.View
{
    public partial class AdditionalViewForUltima : UserControl
    {
        public AdditionalViewForUltima()
        {
            InitializeComponent();
        }
    }
}

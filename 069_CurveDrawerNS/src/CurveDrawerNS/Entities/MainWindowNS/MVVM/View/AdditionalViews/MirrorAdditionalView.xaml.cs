/*
 * Code-behind that only loads the control's XAML markup through InitializeComponent.
 */
using System.Windows.Controls;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.View.AdditionalViews
{
    public partial class MirrorAdditionalView : UserControl
    {
        public MirrorAdditionalView()
        {
            InitializeComponent();
        }
    }
}

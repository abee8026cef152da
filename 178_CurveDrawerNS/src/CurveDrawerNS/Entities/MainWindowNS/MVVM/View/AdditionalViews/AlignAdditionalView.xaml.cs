/*
 * User control whose whole layout and bindings come from its XAML markup.
 */
using System.Windows.Controls;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.View.AdditionalViews
{
    public partial class AlignAdditionalView : UserControl
    {
        public AlignAdditionalView()
        {
            InitializeComponent();
        }
    }
}

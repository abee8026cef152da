/*
 * User control whose layout and bindings are declared in its XAML file.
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

/*
 * User control code-behind; constructing it just loads and builds its XAML markup.
 */
using System.Windows.Controls;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.View.AdditionalViews
{
    public partial class MoveCopyAdditionalView : UserControl
    {
        public MoveCopyAdditionalView()
        {
            InitializeComponent();
        }
    }
}

/*
 * User control code-behind whose only work is loading its XAML content.
 */
using System.Windows.Controls;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.View.AdditionalViews
{
    public partial class DrawAdditionalView : UserControl
    {
        public DrawAdditionalView()
        {
            InitializeComponent();
        }
    }
}

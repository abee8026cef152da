/*
 * Code-behind for the rotate options view; it only builds the control from its XAML markup.
 */
using System.Windows.Controls;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.View.AdditionalViews
{
    /// <summary>
    /// Interaction logic for RotateAdditionalView.xaml
    /// </summary>
    public partial class RotateAdditionalView : UserControl
    {
        public RotateAdditionalView()
        {
            InitializeComponent();
        }
    }
}

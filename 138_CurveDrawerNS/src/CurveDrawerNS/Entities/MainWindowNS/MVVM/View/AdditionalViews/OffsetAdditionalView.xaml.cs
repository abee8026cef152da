/*
 * Code-behind for the offset options view; it only builds the control from its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.View.AdditionalViews
{
    /// <summary>
    /// Interaction logic for OffsetAdditionalView.xaml
    /// </summary>
    public partial class OffsetAdditionalView : UserControl
    {
        public OffsetAdditionalView()
        {
            InitializeComponent();
        }
    }
}

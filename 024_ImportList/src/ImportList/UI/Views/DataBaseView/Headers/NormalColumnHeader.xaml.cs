/*
 * Code-behind for a column header whose constructor only loads the XAML layout through
 * InitializeComponent; it declares no handlers or state.
 */
using System.Windows.Controls;
using ImportList.Common;
using static ImportList.Common.VisualTreeHelperExtensions;

namespace ImportList.UI.Views.DataBaseView.Headers
{
    /// <summary>
    ///     Interaction logic for NormalColumnHeader.xaml
    /// </summary>
    public partial class NormalColumnHeader : UserControl
    {
        public NormalColumnHeader()
        {
            InitializeComponent();
        }
    }
}

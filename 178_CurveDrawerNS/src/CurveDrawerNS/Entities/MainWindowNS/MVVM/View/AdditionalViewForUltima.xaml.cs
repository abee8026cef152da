/*
 * Code-behind for a user control whose content is defined entirely by its XAML.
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

/*
 * Code-behind for a XAML user control that only loads its markup.
 */
using System.Windows.Controls;

namespace ViewRangeControl.Interface
{
    public partial class ViewRow : UserControl
    {
        public ViewRow()
        {
            InitializeComponent();
        }
    }
}

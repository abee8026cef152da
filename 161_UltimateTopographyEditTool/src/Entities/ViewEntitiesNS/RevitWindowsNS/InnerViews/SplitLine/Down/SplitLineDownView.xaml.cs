/*
 * Plain code-behind for a WPF user control, adding no behaviour beyond its XAML.
 */
using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SplitLine.Down
{
    /// <summary>
    /// Логика взаимодействия для SplitLineDownView.xaml
    /// </summary>
    public partial class SplitLineDownView : UserControl
    {
        public SplitLineDownView()
        {
            // Builds the XAML-declared elements; the control has no content before this runs.
            InitializeComponent();
        }
    }
}

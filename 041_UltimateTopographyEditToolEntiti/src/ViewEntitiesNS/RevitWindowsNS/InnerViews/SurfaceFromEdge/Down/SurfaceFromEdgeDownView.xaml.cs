/*
 * WPF user control with no code-side logic; everything it displays lives in its markup.
 */
using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SurfaceFromEdge.Down
{
    /// <summary>
    /// Логика взаимодействия для SurfaceFromEdgeDownView.xaml
    /// </summary>
    public partial class SurfaceFromEdgeDownView : UserControl
    {
        public SurfaceFromEdgeDownView()
        {
            // Without this call the control renders nothing.
            InitializeComponent();
        }
    }
}

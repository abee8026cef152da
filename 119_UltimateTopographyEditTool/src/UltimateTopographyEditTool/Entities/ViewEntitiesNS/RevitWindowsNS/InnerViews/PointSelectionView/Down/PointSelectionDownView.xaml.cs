/*
 * Code-behind for the lower point-selection panel, declared here as a UserControl; its constructor
 * only calls InitializeComponent to build the content from the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using UltimateTopographyEditTool.Entities.UseCasesNS.CollectingElementsNS.CollectingElementNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.ViewEntities.FilterWindowNS;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.PointSelectionView.Down
{
    public partial class PointSelectionDownView : UserControl
    {
        public PointSelectionDownView()
        {
            InitializeComponent();
        }
    }
}

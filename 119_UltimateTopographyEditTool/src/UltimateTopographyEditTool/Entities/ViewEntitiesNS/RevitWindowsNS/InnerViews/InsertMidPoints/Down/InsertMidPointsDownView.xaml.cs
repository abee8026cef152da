/*
 * Code-behind for the lower insert-midpoints panel; constructing it builds the XAML element tree
 * through InitializeComponent and nothing more.
 */
using System.Windows;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.View;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.InsertMidPoints.Down
{
    public partial class InsertMidPointsDownView
    {
        public InsertMidPointsDownView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for the upper insert-midpoints panel; the constructor only calls
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.InsertMidPoints.Up
{
    public partial class InsertMidPointsUpView
    {
        public InsertMidPointsUpView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for the upper add-points panel; the constructor just runs InitializeComponent.
 */
using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddPoints.Up
{
    public partial class AddPointsUpView
    {
        public AddPointsUpView()
        {
            InitializeComponent();
        }
    }
}

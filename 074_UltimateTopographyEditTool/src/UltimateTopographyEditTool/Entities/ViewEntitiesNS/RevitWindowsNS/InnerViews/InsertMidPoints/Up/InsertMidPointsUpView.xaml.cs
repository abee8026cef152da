/*
 * Code-behind for a WPF user control that only loads its XAML layout; no logic of its own.
 */
using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.InsertMidPoints.Up
{
    public partial class InsertMidPointsUpView : UserControl
    {
        public InsertMidPointsUpView()
        {
            InitializeComponent();
        }
    }
}

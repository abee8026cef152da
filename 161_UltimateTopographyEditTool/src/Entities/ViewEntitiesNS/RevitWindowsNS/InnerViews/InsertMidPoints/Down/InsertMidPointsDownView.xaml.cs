using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.InsertMidPoints.Down;

public partial class InsertMidPointsDownView : UserControl
{
    /// <summary>
    /// The markup holds the insert and undo buttons.
    /// </summary>
    public InsertMidPointsDownView()
    {
        InitializeComponent();
    }
}

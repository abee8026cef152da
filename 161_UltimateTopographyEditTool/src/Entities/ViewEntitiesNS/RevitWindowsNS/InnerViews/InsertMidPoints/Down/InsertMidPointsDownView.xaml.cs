using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.InsertMidPoints.Down;

public partial class InsertMidPointsDownView : UserControl
{
    /// <summary>
    /// The markup declares no content, so this control shows nothing.
    /// </summary>
    public InsertMidPointsDownView()
    {
        InitializeComponent();
    }
}

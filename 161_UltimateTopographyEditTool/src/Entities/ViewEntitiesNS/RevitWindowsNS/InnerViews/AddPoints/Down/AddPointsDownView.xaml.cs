/*
 * Code-behind whose constructor only loads the markup-defined layout of this user control.
 */
using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddPoints.Down;

public partial class AddPointsDownView : UserControl
{
    public AddPointsDownView()
    {
        InitializeComponent();
    }
}

/*
 * Code-behind for the lower add-points panel; the constructor loads the XAML through
 * InitializeComponent, and the class declares nothing else.
 */
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.UseCasesNS.CollectingElementsNS.CollectingElementNS;
using UltimateTopographyEditTool.Entities.UseCasesNS.CreatingElementsNS;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddPoints.Down
{
    public partial class AddPointsDownView
    {
        public AddPointsDownView()
        {
            InitializeComponent();
        }
    }
}

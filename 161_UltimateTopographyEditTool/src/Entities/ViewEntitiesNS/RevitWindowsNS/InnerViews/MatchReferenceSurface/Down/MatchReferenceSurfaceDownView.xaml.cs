using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.MatchReferenceSurface.Down
{
    /// <summary>
    /// Interaction logic for MatchReferenceSurfaceDownView.xaml
    /// </summary>
    public partial class MatchReferenceSurfaceDownView : UserControl
    {
        /// <summary>
        /// The XAML holds the button that starts picking the reference surface.
        /// </summary>
        public MatchReferenceSurfaceDownView()
        {
            InitializeComponent();
        }
    }
}

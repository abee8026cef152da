/*
 * Hosts the default mode's panel; the constructor only builds the XAML-declared content through
 * InitializeComponent, and no state or handlers live here.
 */
using Autodesk.Revit.DB;
using PointCloudAnalyzer.Modes;
using PointCloudAnalyzer.Others.Hooks;
using System.Windows.Controls;
using Settings = PointCloudAnalyzer.PointCloudToTopography.Settings;

namespace PointCloudAnalyzer.UI.Panels
{
    /// <summary>
    /// Interaction logic for DefaultModePanel.xaml
    /// </summary>
    public partial class DefaultModePanel : UserControl
    {
        public DefaultModePanel()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a panel that makes sure the EnvTextBox control type is loaded before its XAML
 * content is built.
 */
using System.Windows.Controls;
using RevitWPFConnector.Common.UITools;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.View.Others.AlignmentToolsViews.Panels
{
    /// <summary>
    /// Логика взаимодействия для AssociatedCurvePanel.xaml
    /// </summary>
    public partial class AssociatedCurvePanel : UserControl
    {
        public AssociatedCurvePanel()
        {
            // Reading this static field forces EnvTextBox's static members to initialize before
            // InitializeComponent runs.
            _ = EnvironmentTextBox.EnvTextBox.UnitTypeProperty;
            InitializeComponent();
        }
    }
}

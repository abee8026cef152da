/*
 * Panel code-behind that loads its XAML once EnvTextBox has been initialized.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using EnvironmentTextBox;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.View.Others.AlignmentToolsViews.Panels
{
    public partial class AssociatedCurvePanel
    {
        public AssociatedCurvePanel()
        {
            // Reading a static field runs EnvTextBox's static initialization before
            // InitializeComponent parses the XAML.
            var _ = EnvTextBox.UnitTypeProperty;
            InitializeComponent();
        }
    }
}

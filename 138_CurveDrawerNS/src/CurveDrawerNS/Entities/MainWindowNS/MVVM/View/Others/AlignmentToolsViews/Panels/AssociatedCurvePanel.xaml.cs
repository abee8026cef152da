/*
 * Code-behind for the associated-curve panel; it only builds the control from its XAML markup.
 */
using CurveDrawerNS.Entities.MainWindowNS.MVVM.ViewModel.Others.AlignmentToolsViewModels.Panels;
using EnvironmentTextBox;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.View.Others.AlignmentToolsViews.Panels
{
    public partial class AssociatedCurvePanel : UserControl
    {
        public AssociatedCurvePanel()
        {
            // Reading this static field of EnvTextBox loads that type before InitializeComponent
            // parses the markup.
            dynamic res = EnvTextBox.UnitTypeProperty;
            InitializeComponent();
        }

    }
}

/*
 * Code-behind for a WPF user control defined in XAML, with no logic of its own besides building
 * that markup.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using UltimateTopographyEditTool.Properties;
using UltimateTopographyEditTool.Tests.ResultsViewNS.MVVM.ViewModel;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.StartView.Up
{
    public partial class StartView : UserControl
    {
        public StartView() : base()
        {
            // This call must stay in the constructor so the elements declared in XAML exist before
            // the control is shown or accessed.
            this.InitializeComponent();
        }
    }
}

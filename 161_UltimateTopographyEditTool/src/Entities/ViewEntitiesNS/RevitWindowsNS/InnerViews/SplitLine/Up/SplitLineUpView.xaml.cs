/*
 * Code-behind for a WPF user control whose layout is declared in its XAML markup; the class adds
 * no behaviour of its own beyond loading that markup when it is created.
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

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SplitLine.Up
{
    /// <summary>
    /// Логика взаимодействия для SplitLineUpView.xaml
    /// </summary>
    public partial class SplitLineUpView : UserControl
    {
        /// <summary>
        /// Chains to the UserControl base constructor and then builds the markup; no DataContext is
        /// set here.
        /// </summary>
        public SplitLineUpView() : base()
        {
            this.InitializeComponent();
        }
    }
}

/*
 * Code-behind for a WPF user control whose layout and any bindings are declared in its XAML; the
 * class only loads that markup.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using UltimateTopographyEditTool.Tests.ResultsViewNS.MVVM.ViewModel;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SurfaceFromEdge.Down
{
    /// <summary>
    /// Логика взаимодействия для SurfaceFromEdgeDownView.xaml
    /// </summary>
    public partial class SurfaceFromEdgeDownView : UserControl
    {
        /// <summary>
        /// This public parameterless constructor is what XAML needs to create the control from
        /// markup; it sets no DataContext of its own.
        /// </summary>
        public SurfaceFromEdgeDownView() : base()
        {
            this.InitializeComponent();
        }
    }
}

/*
 * Code-behind for a WPF user control whose constructor builds the XAML-defined visual tree through
 * InitializeComponent; it declares no fields, properties or event handlers of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SurfaceFromEdge.Up
{
    /// <summary>
    /// Interaction logic for SurfaceFromEdgeUpView.xaml
    /// </summary>
    public partial class SurfaceFromEdgeUpView : UserControl
    {
        public SurfaceFromEdgeUpView()
        {
            var triger = new DefaultTriggerAttribute(typeof(Trigger), typeof(Microsoft.Xaml.Behaviors.TriggerBase), null);

            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a WPF user control that loads its XAML after referencing a type from the
 * Microsoft.Xaml.Behaviors library.
 */
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.MatchReferenceSurface.Up;

/// <summary>
/// Interaction logic for MatchReferenceSurfaceUpView.xaml
/// </summary>
public partial class MatchReferenceSurfaceUpView : UserControl
{
    public MatchReferenceSurfaceUpView()
    {
        // Referencing this attribute type makes the behaviors assembly load before
        // InitializeComponent parses the markup.
        new DefaultTriggerAttribute(typeof(System.Windows.Trigger), typeof(TriggerBase), null);
        InitializeComponent();
    }
}

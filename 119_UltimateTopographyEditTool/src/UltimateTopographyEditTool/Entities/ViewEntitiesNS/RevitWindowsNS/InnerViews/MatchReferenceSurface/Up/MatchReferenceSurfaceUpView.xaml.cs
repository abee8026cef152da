/*
 * Code-behind for the upper match-reference-surface panel, which imports Microsoft.Xaml.Behaviors.
 * Constructing it runs InitializeComponent, which creates the element tree and named fields
 * described by its XAML.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;
using System.Windows.Markup;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.MatchReferenceSurface.Up
{
    /// <summary>
    /// Логика взаимодействия для MatchReferenceSurfaceUpView.xaml
    /// </summary>
    public partial class MatchReferenceSurfaceUpView
    {
        public MatchReferenceSurfaceUpView()
        {
            new DefaultTriggerAttribute(typeof(Trigger), typeof(Microsoft.Xaml.Behaviors.TriggerBase), null);
            InitializeComponent();
        }
    }
}

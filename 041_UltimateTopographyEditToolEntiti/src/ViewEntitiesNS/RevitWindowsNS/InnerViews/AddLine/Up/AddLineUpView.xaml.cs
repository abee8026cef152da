/*
 * Code-behind for a WPF view whose layout comes from its XAML; the constructor builds the
 * Microsoft.Xaml.Behaviors trigger attribute before loading that layout.
 */
using Microsoft.Xaml.Behaviors;
using Microsoft.Xaml.Behaviors.Core;
using System.Windows;
using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddLine.Up;

/// <summary>
/// Логика взаимодействия для AddLineUpView.xaml
/// </summary>
public partial class AddLineUpView
{
    public AddLineUpView()
    {
        new DefaultTriggerAttribute(typeof(Trigger), typeof(Microsoft.Xaml.Behaviors.TriggerBase), (object[])null);
        // Loads and wires up the XAML-defined elements of this view.
        InitializeComponent();
    }
}

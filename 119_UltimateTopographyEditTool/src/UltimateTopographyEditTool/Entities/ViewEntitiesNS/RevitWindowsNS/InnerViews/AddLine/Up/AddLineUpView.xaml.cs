/*
 * Code-behind for the upper add-line panel, shaped like the upper add-faces panel: the constructor
 * calls InitializeComponent to build the markup's element tree and adds no logic of its own.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;
using System.Windows.Markup;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddLine.Up
{
    /// <summary>
    /// Логика взаимодействия для AddLineUpView.xaml
    /// </summary>
    public partial class AddLineUpView
    {
        public AddLineUpView()
        {
            new DefaultTriggerAttribute(typeof(Trigger), typeof(Microsoft.Xaml.Behaviors.TriggerBase), null);
            
            InitializeComponent();
        }
    }
}

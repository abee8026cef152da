/*
 * Code-behind for the upper add-faces panel, which imports Microsoft.Xaml.Behaviors; the
 * constructor builds the elements defined in its XAML through InitializeComponent and adds no
 * logic of its own.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;
using System.Windows.Markup;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddFaces.Up
{
    /// <summary>
    /// Логика взаимодействия для AddFacesUpView.xaml
    /// </summary>
    public partial class AddFacesUpView
    {
        public AddFacesUpView()
        {
            new DefaultTriggerAttribute(typeof(Trigger), typeof(Microsoft.Xaml.Behaviors.TriggerBase), null);
            
            InitializeComponent();
        }
    }
}

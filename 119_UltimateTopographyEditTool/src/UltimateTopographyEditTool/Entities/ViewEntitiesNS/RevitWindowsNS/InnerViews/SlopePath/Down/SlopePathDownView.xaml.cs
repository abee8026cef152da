/*
 * Code-behind for the lower slope-path panel; the class has no members besides a constructor that
 * calls InitializeComponent to create the element tree declared in its XAML file.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.View;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.ViewEntities.FilterWindowNS;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SlopePath.Down
{
    /// <summary>
    /// Логика взаимодействия для SlopePathDownView.xaml
    /// </summary>
    public partial class SlopePathDownView
    {
        public SlopePathDownView()
        {
            InitializeComponent();
        }
    }
}

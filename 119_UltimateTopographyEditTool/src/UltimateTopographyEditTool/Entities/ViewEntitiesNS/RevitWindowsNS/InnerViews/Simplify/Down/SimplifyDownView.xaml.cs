/*
 * Code-behind for the lower simplify panel; when constructed, it only builds its XAML-declared
 * content through InitializeComponent.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.Simplify.Down
{
    /// <summary>
    /// Логика взаимодействия для SimplifyDownView.xaml
    /// </summary>
    public partial class SimplifyDownView
    {
        public SimplifyDownView()
        {
            InitializeComponent();
        }
    }
}

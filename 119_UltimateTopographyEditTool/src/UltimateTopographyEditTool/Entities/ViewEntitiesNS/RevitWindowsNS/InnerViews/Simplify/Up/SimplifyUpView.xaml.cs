/*
 * Code-behind for the upper simplify panel; InitializeComponent in the constructor creates the
 * elements from its XAML.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.Simplify.Up
{
    /// <summary>
    /// Логика взаимодействия для SimplifyUpView.xaml
    /// </summary>
    public partial class SimplifyUpView
    {
        public SimplifyUpView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for the lower add-line panel; its only work is calling InitializeComponent, which
 * builds the elements declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddLine.Down
{
    /// <summary>
    /// Логика взаимодействия для AddLineDownView.xaml
    /// </summary>
    public partial class AddLineDownView
    {
        public AddLineDownView()
        {
            InitializeComponent();
        }
    }
}

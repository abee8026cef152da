/*
 * WPF user control with no logic of its own; its content is defined entirely in markup.
 */
using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.StartView.Down
{
    /// <summary>
    /// Логика взаимодействия для StartViewDown.xaml
    /// </summary>
    public partial class StartViewDown : UserControl
    {
        public StartViewDown()
        {
            // Must run in the constructor so the markup's elements exist.
            InitializeComponent();
        }
    }
}

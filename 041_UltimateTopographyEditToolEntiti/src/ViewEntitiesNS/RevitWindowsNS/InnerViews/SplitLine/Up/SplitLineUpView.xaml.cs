/*
 * WPF user control whose whole content comes from its paired markup; it adds no logic.
 */
using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SplitLine.Up
{
    /// <summary>
    /// Логика взаимодействия для SplitLineUpView.xaml
    /// </summary>
    public partial class SplitLineUpView : UserControl
    {
        public SplitLineUpView()
        {
            // Skipping this call leaves the control empty.
            InitializeComponent();
        }
    }
}

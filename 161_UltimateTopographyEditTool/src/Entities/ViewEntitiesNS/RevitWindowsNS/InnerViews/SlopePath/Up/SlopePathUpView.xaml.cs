/*
 * Code-behind for a WPF user control; all its content comes from XAML.
 */
using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SlopePath.Up
{
    /// <summary>
    /// Логика взаимодействия для SlopePathUpView.xaml
    /// </summary>
    public partial class SlopePathUpView : UserControl
    {
        public SlopePathUpView()
        {
            // Without this call the control shows nothing.
            InitializeComponent();
        }
    }
}

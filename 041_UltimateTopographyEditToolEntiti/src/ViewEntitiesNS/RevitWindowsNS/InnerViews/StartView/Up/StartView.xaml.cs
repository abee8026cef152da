/*
 * WPF user control that only loads its markup, holding no state or event handlers.
 */
using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.StartView.Up
{
    /// <summary>
    /// Логика взаимодействия для StartView.xaml
    /// </summary>
    public partial class StartView : UserControl
    {
        public StartView()
        {
            // Builds the control's content from its markup.
            InitializeComponent();
        }
    }
}

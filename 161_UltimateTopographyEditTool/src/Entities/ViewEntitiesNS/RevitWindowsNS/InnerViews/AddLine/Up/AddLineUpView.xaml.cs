/*
 * Code-behind for a WPF user control whose constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddLine.Up
{
    /// <summary>
    /// Interaction logic for AddLineUpView.xaml
    /// </summary>
    public partial class AddLineUpView : UserControl
    {
        public AddLineUpView()
        {
            // Named XAML elements stay null until this call has run.
            InitializeComponent();
        }
    }
}

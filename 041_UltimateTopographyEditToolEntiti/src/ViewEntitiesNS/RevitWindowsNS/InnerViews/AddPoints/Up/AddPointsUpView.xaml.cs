/*
 * WPF code-behind for a user control that only loads its layout from the paired markup and holds
 * no state or logic of its own.
 */
using System.Windows.Controls;
using UserControl = System.Windows.Controls.UserControl;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddPoints.Up
{
    /// <summary>
    /// Interaction logic for AddPointsUpView.xaml
    /// </summary>
    public partial class AddPointsUpView : UserControl
    {
        public AddPointsUpView()
        {
            InitializeComponent();
        }
    }
}

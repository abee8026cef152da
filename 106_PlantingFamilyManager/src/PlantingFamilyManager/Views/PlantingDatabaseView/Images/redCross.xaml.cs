/*
 * Code-behind for a WPF user control; its visuals come entirely from the paired XAML file.
 */
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace PlantingFamilyManager.Views.PlantingDatabaseView.Images
{
    /// <summary>
    /// redCross.xaml 的交互逻辑
    /// </summary>
    public partial class redCross : UserControl
    {
        public redCross()
        {
            // Loads the XAML content; the code adds no other behavior to change here.
            this.InitializeComponent();
        }
    }
}

/*
 * Code-behind for a WPF user control that adds no logic; all its content comes from the paired
 * XAML.
 */
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace PlantingFamilyManager.Views.PlantingDatabaseView.Images
{
    /// <summary>
    /// freezeImage.xaml 的交互逻辑
    /// </summary>
    public partial class freezeImage : UserControl
    {
        public freezeImage()
        {
            // Loads the XAML content; without this call the control stays empty.
            this.InitializeComponent();
        }
    }
}

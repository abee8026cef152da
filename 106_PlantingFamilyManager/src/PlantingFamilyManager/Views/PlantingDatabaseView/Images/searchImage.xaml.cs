/*
 * WPF user control with no code of its own beyond loading the markup defined in its XAML.
 */
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace PlantingFamilyManager.Views.PlantingDatabaseView.Images
{
    /// <summary>
    /// searchImage.xaml 的交互逻辑
    /// </summary>
    public partial class searchImage : UserControl
    {
        public searchImage()
        {
            // Loads the XAML content; without this call the control stays empty.
            this.InitializeComponent();
        }
    }
}

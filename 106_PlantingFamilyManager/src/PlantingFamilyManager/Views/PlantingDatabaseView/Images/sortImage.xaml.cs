/*
 * WPF user control whose code-behind only loads its XAML, so its visuals live entirely in markup.
 */
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace PlantingFamilyManager.Views.PlantingDatabaseView.Images
{
    /// <summary>
    /// sortImage.xaml 的交互逻辑
    /// </summary>
    public partial class sortImage : UserControl
    {
        public sortImage()
        {
            // Loads the XAML content; without this call the control stays empty.
            this.InitializeComponent();
        }
    }
}

/*
 * WPF user control whose code-behind only loads its XAML, so its appearance and layout live
 * entirely in markup.
 */
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace PlantingFamilyManager.Views.PlantingDatabaseView.Images
{
    /// <summary>
    /// mainFilterImage.xaml 的交互逻辑
    /// </summary>
    public partial class mainFilterImage : UserControl
    {
        public mainFilterImage()
        {
            // Must run in the constructor so the markup is loaded before the control is shown.
            this.InitializeComponent();
        }
    }
}

/*
 * Code-behind for a WPF user control that holds no state or logic; its appearance is defined only
 * in XAML.
 */
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace PlantingFamilyManager.Views.PlantingDatabaseView.Images
{
    /// <summary>
    /// sortDisabledImage.xaml 的交互逻辑
    /// </summary>
    public partial class sortDisabledImage : UserControl
    {
        public sortDisabledImage()
        {
            // Loads the markup; to change how the control looks, edit the XAML rather than this
            // code.
            this.InitializeComponent();
        }
    }
}

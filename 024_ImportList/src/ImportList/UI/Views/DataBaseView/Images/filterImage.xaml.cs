using System.Windows.Controls;

namespace ImportList.UI.Views.DataBaseView.Images
{
    /// <summary>
    ///     Interaction logic for filterImage.xaml
    /// </summary>
    public partial class filterImage : UserControl
    {
        /// <summary>
        /// Filter icon drawn only in XAML; it has no logic.
        /// </summary>
        public filterImage()
        {
            InitializeComponent();
        }
    }
}

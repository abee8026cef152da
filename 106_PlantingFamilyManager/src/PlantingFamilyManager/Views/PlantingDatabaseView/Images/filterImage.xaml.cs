using System.Windows.Controls;

namespace PlantingFamilyManager.Views.PlantingDatabaseView.Images
{
    /// <summary>
    /// Interaction logic for filterImage.xaml
    /// </summary>
    public partial class filterImage : UserControl
    {
        /// <summary>
        /// Filter icon shown when filtering is available on a column.
        /// </summary>
        public filterImage()
        {
            InitializeComponent();
        }
    }
}

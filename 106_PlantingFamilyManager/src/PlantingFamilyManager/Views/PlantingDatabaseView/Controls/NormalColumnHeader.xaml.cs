/*
 * Code-behind for a column header user control. Its constructor only loads the XAML content
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace PlantingFamilyManager.Views.PlantingDatabaseView.Controls
{
    /// <summary>
    /// Interaction logic for NormalColumnHeader.xaml
    /// </summary>
    public partial class NormalColumnHeader : UserControl
    {
        public NormalColumnHeader()
        {
            InitializeComponent();
        }
    }
}

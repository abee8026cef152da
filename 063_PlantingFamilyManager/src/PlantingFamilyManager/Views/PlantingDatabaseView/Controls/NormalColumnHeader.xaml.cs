/*
 * Code-behind that only loads the control's XAML layout, with no logic.
 */
using System.Windows.Controls;

namespace PlantingFamilyManager.Views.PlantingDatabaseView.Controls
{
    public partial class NormalColumnHeader
    {
        public NormalColumnHeader()
        {
            InitializeComponent();
        }
    }
}

/*
 * A user control whose content comes entirely from its XAML; it has no logic of its own.
 */
using System.Windows.Controls;

namespace PlantMixParameterSettings.PlantMixParameterWPF.Images
{
    public partial class UpdateParameters_gr : UserControl
    {
        public UpdateParameters_gr()
        {
            InitializeComponent();
        }
    }
}

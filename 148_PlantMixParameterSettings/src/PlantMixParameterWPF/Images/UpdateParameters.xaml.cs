/*
 * A user control whose content comes entirely from its XAML; it has no logic of its own.
 */
using System.Windows.Controls;

namespace PlantMixParameterSettings.PlantMixParameterWPF.Images
{
    public partial class UpdateParameters : UserControl
    {
        public UpdateParameters()
        {
            InitializeComponent();
        }
    }
}

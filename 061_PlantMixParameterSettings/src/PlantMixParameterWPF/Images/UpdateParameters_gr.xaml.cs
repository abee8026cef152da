/*
 * Code-behind for a WPF user control; its constructor only loads the control's XAML-defined
 * content through InitializeComponent.
 */
using System.Windows.Controls;

namespace PlantMixParameterSettings.PlantMixParameterWPF.Images
{
    /// <summary>
    /// Interaction logic for UpdateParameters.xaml
    /// </summary>
    public partial class UpdateParameters : UserControl
    {
        public UpdateParameters()
        {
            this.InitializeComponent();
        }
    }
}

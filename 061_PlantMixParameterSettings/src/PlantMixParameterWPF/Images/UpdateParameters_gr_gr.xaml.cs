/*
 * Code-behind for a WPF user control whose constructor just builds the XAML-defined content by
 * calling InitializeComponent.
 */
using System.Windows.Controls;

namespace PlantMixParameterSettings.PlantMixParameterWPF.Images
{
    /// <summary>
    /// Interaction logic for UpdateParameters_gr.xaml
    /// </summary>
    public partial class UpdateParameters_gr : UserControl
    {
        public UpdateParameters_gr()
        {
            this.InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace Terracing.Interface.Controls
{
    /// <summary>
    /// Interaction logic for TerracingStep.xaml
    /// </summary>
    public partial class TerracingStep : UserControl
    {
        /// <summary>
        /// Diagram shown in the settings dialog for a terracing step.
        /// </summary>
        public TerracingStep()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace Terracing.Interface.Controls
{
    /// <summary>
    /// Interaction logic for Overlapping.xaml
    /// </summary>
    public partial class Overlapping : UserControl
    {
        /// <summary>
        /// Diagram shown in the settings dialog for overlapping steps.
        /// </summary>
        public Overlapping()
        {
            InitializeComponent();
        }
    }
}

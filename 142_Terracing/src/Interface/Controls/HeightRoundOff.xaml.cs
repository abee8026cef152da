using System.Windows.Controls;

namespace Terracing.Interface.Controls
{
    /// <summary>
    /// Interaction logic for HeightRoundOff.xaml
    /// </summary>
    public partial class HeightRoundOff : UserControl
    {
        /// <summary>
        /// Diagram shown in the settings dialog for height rounding.
        /// </summary>
        public HeightRoundOff()
        {
            InitializeComponent();
        }
    }
}

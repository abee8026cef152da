using System.Windows.Controls;

namespace Terracing.Interface.Controls
{
    /// <summary>
    /// Логика взаимодействия для HeightRoundOff.xaml
    /// </summary>
    public partial class HeightRoundOff : UserControl
    {
        /// <summary>
        /// Illustration panel for the height round-off setting; its paths are declared in XAML.
        /// </summary>
        public HeightRoundOff()
        {
            InitializeComponent();
        }
    }
}

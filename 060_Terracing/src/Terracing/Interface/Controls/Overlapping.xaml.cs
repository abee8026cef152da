using System.Windows.Controls;

namespace Terracing.Interface.Controls
{
    /// <summary>
    /// Логика взаимодействия для Overlapping.xaml
    /// </summary>
    public partial class Overlapping : UserControl
    {
        /// <summary>
        /// Illustration panel for the overlapping setting; its paths are declared in XAML.
        /// </summary>
        public Overlapping()
        {
            InitializeComponent();
        }
    }
}

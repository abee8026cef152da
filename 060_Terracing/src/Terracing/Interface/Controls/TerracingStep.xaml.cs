using System.Windows.Controls;

namespace Terracing.Interface.Controls
{
    /// <summary>
    /// Логика взаимодействия для TerracingStep.xaml
    /// </summary>
    public partial class TerracingStep : UserControl
    {
        /// <summary>
        /// Illustration panel for the terracing step setting; its paths are declared in XAML.
        /// </summary>
        public TerracingStep()
        {
            InitializeComponent();
        }
    }
}

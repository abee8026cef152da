/*
 * Code-behind for a WPF user control; the constructor only loads the layout defined in XAML.
 */
using System.Windows.Controls;

namespace Terracing.Interface.Controls
{
    /// <summary>
    /// Логика взаимодействия для OffsetFromStepElevation.xaml
    /// </summary>
    public partial class OffsetFromStepElevation : UserControl
    {
        public OffsetFromStepElevation()
        {
            InitializeComponent();
        }
    }
}

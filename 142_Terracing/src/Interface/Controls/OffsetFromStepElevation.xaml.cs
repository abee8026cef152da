/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Terracing.Interface.Controls
{
    /// <summary>
    /// Interaction logic for OffsetFromStepElevation.xaml
    /// </summary>
    public partial class OffsetFromStepElevation : UserControl
    {
        public OffsetFromStepElevation()
        {
            InitializeComponent();
        }
    }
}

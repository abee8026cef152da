/*
 * Code-behind for a WPF user control whose constructor loads the control's XAML layout through
 * InitializeComponent.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows.Controls;

namespace ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.View.Controls
{
    /// <summary>
    /// Interaction logic for ButtonsBox.xaml
    /// </summary>
    public partial class ButtonsBox : UserControl
    {
        public ButtonsBox()
        {
            var trigger = new DefaultTriggerAttribute(typeof(System.Windows.Trigger), typeof(Microsoft.Xaml.Behaviors.TriggerBase), null);
            InitializeComponent();
        }
    }
}

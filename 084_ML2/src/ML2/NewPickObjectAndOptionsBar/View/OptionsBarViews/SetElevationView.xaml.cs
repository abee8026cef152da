/*
 * Code-behind for the set-elevation options bar panel.
 */
using EnvironmentTextBox;
using System.Windows.Controls;

namespace ML2.NewPickObjectAndOptionsBar.View.OptionsBarViews
{
    public partial class SetElevationView : StackPanel
    {
        public SetElevationView()
        {
            // Reading this static field forces EnvTextBox's static initialization before the XAML
            // is loaded.
            _ = EnvTextBox.UnitTypeProperty;
            InitializeComponent();
        }
    }
}

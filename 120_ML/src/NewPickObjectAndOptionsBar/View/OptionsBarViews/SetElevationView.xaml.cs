/*
 * Code-behind for the set-elevation options bar view.
 */
using System.Windows;
using ML.Common;
using ML.NewPickObjectAndOptionsBar.Handlers;

namespace ML.NewPickObjectAndOptionsBar.View.OptionsBarViews
{
    public partial class SetElevationView
    {
        public SetElevationView()
        {
            // Reading this static field forces EnvTextBox's type initializer to run before
            // InitializeComponent loads the XAML.
            var unused = EnvironmentTextBox.EnvTextBox.UnitTypeProperty;
            InitializeComponent();
        }
    }
}

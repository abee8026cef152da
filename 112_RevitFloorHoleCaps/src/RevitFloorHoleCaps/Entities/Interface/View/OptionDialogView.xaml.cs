/*
 * Code-behind for the options window: sets the icon from the translator, loads the XAML, and
 * forwards DialogView's Close to Window.Close.
 */
using System.Windows;
using RevitFloorHoleCaps.IoC;

namespace RevitFloorHoleCaps.Entities.Interface.View
{
    public partial class OptionDialogView : Window, DialogView
    {
        public OptionDialogView()
        {
            Icon = IoCContainer.ResolveMain<ITextTranslator>().GetIconSource();
            InitializeComponent();
            var _ = EnvironmentTextBox.EnvTextBox.UnitTypeProperty;
        }

        void DialogView.Close()
        {
            Close();
        }
    }
}

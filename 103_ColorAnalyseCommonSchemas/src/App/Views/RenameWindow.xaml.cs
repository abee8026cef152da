/*
 * Shows a modal window that records whether the user confirmed. The choice starts as None and the
 * OK handler sets Ok before closing. Cancelling, or closing any other way, leaves it None, so
 * callers read GetChoice after ShowDialog returns.
 */
using System.Windows;
using System.Windows.Controls;
using ColorAnalyseCommonSchemas.IoCContainerNS;

namespace ColorAnalyseCommonSchemas.App.Views
{
    internal sealed partial class ChoiceDialog : Window
    {
        private ChosenOptions choice;

        public ChoiceDialog()
        {
            new Microsoft.Xaml.Behaviors.DefaultTriggerAttribute(typeof(System.Windows.Trigger), typeof(Microsoft.Xaml.Behaviors.TriggerBase), null);
            // The icon comes from the language provider resolved from the container, so that
            // provider must be registered before this dialog is created.
            Icon = IoCContainer.ResolveMain<IMultilangProvider>().GetIcon();
            InitializeComponent();
            SetChoice(ChosenOptions.None);
        }

        public ChosenOptions GetChoice()
        {
            return choice;
        }

        private void SetChoice(ChosenOptions value)
        {
            choice = value;
        }

        /// <summary>
        /// Closes without touching the choice, so it stays None.
        /// </summary>
        private void CancleButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            SetChoice(ChosenOptions.Ok);
            Close();
        }
    }
}

/*
 * Code-behind for the analysis window. It sets the window icon from the image resolved through the
 * IoC container, loads its XAML, and closes the window when run as a refresh command.
 */
using ColorAnalyseCommonSchemas.IoCContainerNS;
using Microsoft.Xaml.Behaviors;
using System.Windows;

namespace ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.View
{
    public partial class AnalysViewWindow : Window, IRefreshCommand
    {
        public AnalysViewWindow()
        {
            Icon = IoCContainer.ResolveMain<ICLogo>().Source;
            var trigger = new DefaultTriggerAttribute(typeof(System.Windows.Trigger), typeof(Microsoft.Xaml.Behaviors.TriggerBase), null);
            InitializeComponent();
        }

        void IRefreshCommand.Execute()
        {
            Close();
        }
    }
}

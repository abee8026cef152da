/*
 * Code-behind for the range legend settings window. It sets the localized icon and touches types
 * from two assemblies before building the content. It exposes Close through ICloseable, so the
 * view model's OK and Cancel commands can shut the window.
 */
using System.Windows;
using ColorAnalyseCommonSchemas.Entities.ExtensibleStorages;
using ColorAnalyseCommonSchemas.IoCContainerNS;
using ColorAnalyseCommonSchemas.Misc;
using RangeLegend.Views.RangeLegendSettings.VM;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace RangeLegend.Views.RangeLegendSettings.View
{
    /// <summary>
    /// Interaction logic for RangeLegendSettings.xaml
    /// </summary>
    public partial class RangeLegendSettingsView : Window, ICloseable
    {
        #region Cunstructor
        public RangeLegendSettingsView()
        {
            Icon = LocalizationManager.LoadIconSource();
            // Reading this static field forces the EnvironmentTextBox type and its assembly to
            // load before InitializeComponent.
            var unitType = EnvironmentTextBox.EnvTextBox.UnitTypeProperty;
            new DefaultTriggerAttribute(typeof(System.Windows.Trigger), typeof(Microsoft.Xaml.Behaviors.TriggerBase), null);
            InitializeComponent();
        }

        #endregion

        #region ICloseable
        void ICloseable.Close()
        {
            Close();
        }
        #endregion
    }
}

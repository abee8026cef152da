/*
 * Code-behind for the legend choose window. It sets the localized icon, builds the XAML content,
 * and lets view models close the window through ICloseable.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;
using RangeLegend.Views.RangeLegendSettings.View;

namespace RangeLegend.Views.LegengChooseViewNS.MVVM.View
{
    /// <summary>
    /// Interaction logic for LegendChooseViewWindow.xaml
    /// </summary>
    public partial class LegendChooseViewWindow : Window, ICloseable
    {
        public LegendChooseViewWindow()
        {
            Icon = LocalizationManager.LoadIconSource();
            // Creating an object from Microsoft.Xaml.Behaviors loads that assembly before
            // InitializeComponent parses the XAML, and the object is then discarded.
            new DefaultTriggerAttribute(typeof(System.Windows.Trigger), typeof(Microsoft.Xaml.Behaviors.TriggerBase), null);
            InitializeComponent();
        }
        #region ICloseable
        void ICloseable.Close()
        {
            Close();
        }
        #endregion
    }
}

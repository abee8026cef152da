using System.Windows;
using System.Windows.Controls;

namespace DisperseElementsNew.MVVM.View
{
    /// <summary>
    /// The scatter tool's window (its view model is its DataContext): the family list (bic), the
    /// panel of the current mode and the preview history (bih). It opens at the host's window and
    /// is disabled while the host works on a request.
    /// </summary>
    public class MainWindow : Window
    {
        internal ComboBox bic;
        internal ListView bih;

        public MainWindow(Autodesk.Revit.UI.UIApplication uiApplication)
        {
            bic = new ComboBox();
            bih = new ListView();
            bih.SetBinding(ItemsControl.ItemsSourceProperty, "PreviewHistory");
            bih.SetBinding(ListView.SelectedItemProperty, "SelectedHistoryElement");
            var placementMethods = new ComboBox { DisplayMemberPath = "Name", SelectedValuePath = "PlacementType" };
            placementMethods.SetBinding(ItemsControl.ItemsSourceProperty, "PlacementMethods");
            placementMethods.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedValueProperty, new System.Windows.Data.Binding("PlacementMethod") { Mode = System.Windows.Data.BindingMode.TwoWay });
            placementMethods.SetBinding(IsEnabledProperty, "IsPlacementMethodComboboxEnabled");
            var levels = new ComboBox { DisplayMemberPath = "Name" };
            levels.SetBinding(ItemsControl.ItemsSourceProperty, "LevelElements");
            levels.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new System.Windows.Data.Binding("SelectedLevelElement") { Mode = System.Windows.Data.BindingMode.TwoWay });
            var panel = new ContentControl();
            panel.SetBinding(ContentControl.ContentProperty, "AreaSelectionPanel");
            Content = new StackPanel { Children = { bic, placementMethods, levels, panel, bih } };
            WindowInterop.PlaceWindowAtRevitLocation(uiApplication, this);
        }

        public void Disable() => IsEnabled = false;

        public void Enable() => IsEnabled = true;
    }
}

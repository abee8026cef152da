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
            var panel = new ContentControl();
            panel.SetBinding(ContentControl.ContentProperty, "AreaSelectionPanel");
            Content = new StackPanel { Children = { bic, panel, bih } };
            WindowInterop.PlaceWindowAtRevitLocation(uiApplication, this);
        }

        public void Disable() => IsEnabled = false;

        public void Enable() => IsEnabled = true;
    }
}

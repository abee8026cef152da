using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls.Controls.Data;
using RhinoImport.Translation;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.View
{
    /// <summary>
    /// The layer picker, built in code: the file's layer tree (the view model's LayerItems), each layer with its
    /// tick box, the buttons that tick all, none or the inverse, and an OK button; ticking changes the view model's
    /// tree, which the import reads when it closes.
    /// </summary>
    public class RhinoSelectLayersWindow : Window
    {
        public RhinoSelectLayersWindow()
        {
            Title = Dictionary.filterLayers;
            Width = 400;
            Height = 500;

            var layerTemplate = new HierarchicalDataTemplate(typeof(TreeItem)) { ItemsSource = new Binding(nameof(TreeItem.Children)) };
            var tickBox = new FrameworkElementFactory(typeof(CheckBox));
            tickBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding(nameof(TreeItem.IsChecked)));
            tickBox.SetBinding(ContentControl.ContentProperty, new Binding(nameof(TreeItem.Name)));
            layerTemplate.VisualTree = tickBox;

            var layers = new TreeView { ItemTemplate = layerTemplate };
            layers.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("LayerItems"));

            var checkAllButton = new Button { Content = Dictionary.btnCheckAll };
            checkAllButton.SetBinding(Button.CommandProperty, new Binding("CheckAllCommand"));
            var checkNoneButton = new Button { Content = Dictionary.btnCheckNone };
            checkNoneButton.SetBinding(Button.CommandProperty, new Binding("CheckNoneCommand"));
            var invertButton = new Button { Content = Dictionary.btnInvert };
            invertButton.SetBinding(Button.CommandProperty, new Binding("InvertCommand"));
            var checkButtons = new StackPanel { Orientation = Orientation.Horizontal };
            checkButtons.Children.Add(checkAllButton);
            checkButtons.Children.Add(checkNoneButton);
            checkButtons.Children.Add(invertButton);

            var okButton = new Button { Content = Dictionary.btnOkText, IsDefault = true };
            okButton.Click += (sender, e) => Close();

            var panel = new DockPanel();
            DockPanel.SetDock(okButton, Dock.Bottom);
            panel.Children.Add(okButton);
            DockPanel.SetDock(checkButtons, Dock.Top);
            panel.Children.Add(checkButtons);
            panel.Children.Add(layers);
            Content = panel;
        }

    }
}

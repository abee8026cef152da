using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using InsertCivilData.Entities.Views.Misc.Components;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using RhinoImport.Translation;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.View
{
    /// <summary>
    /// The import's main window, built in code: the list of the Rhino files added (one RhinoFileControl each),
    /// the button that adds one, a button per other command of its view model and the preview's display style. Its view model finds the list by name (RhinoFilesListView, FilesListView, rhinoFilesListView) or as a
    /// field (rhinoFilesListView, RhinoFilesStackPanel).
    /// </summary>
    public class RhinoStuffWindow : Window, ICloseable
    {
        /// <summary>
        /// The category of the objects that come in as groups (the file's block instances).
        /// </summary>
        public static string groupsName = "Instance Reference";

        internal ListView rhinoFilesListView;
        internal ListView RhinoFilesStackPanel;

        public RhinoStuffWindow()
        {
            Title = Dictionary.titleRhinoStuffWindow;
            Width = 900;
            Height = 600;
            NameScope.SetNameScope(this, new NameScope());

            rhinoFilesListView = new ListView();
            RhinoFilesStackPanel = rhinoFilesListView;
            RegisterName("RhinoFilesListView", rhinoFilesListView);
            RegisterName("FilesListView", rhinoFilesListView);
            RegisterName("rhinoFilesListView", rhinoFilesListView);

            var addFileButton = new Button { Content = Dictionary.btnAddRhinoFile };
            addFileButton.SetBinding(Button.CommandProperty, new Binding("ShowAddCivilDataWindowCommand"));
            addFileButton.CommandParameter = this;

            var buttons = new StackPanel { Orientation = Orientation.Horizontal };
            buttons.Children.Add(CommandButton(Dictionary.btnShowList, "ShowList", null));
            buttons.Children.Add(CommandButton(Dictionary.btnHideList, "HideList", null));
            buttons.Children.Add(CommandButton("Name", "NameVisibilityCommand", null));
            buttons.Children.Add(CommandButton("Layer", "LayerVisibilityCommand", null));
            buttons.Children.Add(CommandButton("Category", "CategoryVisibilityCommand", null));
            var displayStyles = new ComboBox { DisplayMemberPath = "Name" };
            displayStyles.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("DisplayStyleItems"));
            displayStyles.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new Binding("SelectedDisplayStyleItem") { Mode = BindingMode.TwoWay });
            buttons.Children.Add(displayStyles);
            buttons.Children.Add(CommandButton(Dictionary.btnOkText, "OkCommand", this));
            buttons.Children.Add(CommandButton(Dictionary.btnCancelText, "CancelCommand", this));

            var panel = new DockPanel();
            DockPanel.SetDock(addFileButton, Dock.Top);
            panel.Children.Add(addFileButton);
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(rhinoFilesListView);
            Content = panel;
        }

        private static Button CommandButton(string text, string command, object parameter)
        {
            var button = new Button { Content = text, CommandParameter = parameter };
            button.SetBinding(Button.CommandProperty, new Binding(command));
            return button;
        }

        /// <summary>
        /// Puts back the file controls that the view model took out of the window before the material browser
        /// opened (WindowsData.RhinoControls).
        /// </summary>
        public void SetSavedData()
        {
            if (WindowsData.RhinoControls == null)
                return;

            foreach (RhinoFileControl control in WindowsData.RhinoControls)
                rhinoFilesListView.Items.Add(control);
        }
    }
}

/*
 * Builds a small WPF form in code and binds every control by property name to whatever data
 * context the window receives. Value text boxes, the joining combo box, the merge check box and
 * four command buttons stack vertically in one panel. Each button hands the window itself to its
 * command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using prjAAWProperties.Common;
using prjAAWProperties.MVVM.VM;

namespace prjAAWProperties.MVVM.View
{
    /// <summary>
    /// The tool's modeless window, bound to its ViewModel (segment length, spacing, angle, joining,
    /// and the apply, cancel and finish commands).
    /// </summary>
    public class SelectionView : Window, ICloseable
    {
        public SelectionView()
        {
            // The window's width and height follow the stacked controls.
            SizeToContent = SizeToContent.WidthAndHeight;

            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(Value(nameof(ViewModel.MaximumWallLength)));
            // Each item is shown by its Name property, and the chosen item is written back to
            // SelectedItem.
            var joining = new ComboBox { DisplayMemberPath = "Name" };
            joining.SetBinding(ComboBox.ItemsSourceProperty, new Binding(nameof(ViewModel.ComboBoxItems)));
            joining.SetBinding(ComboBox.SelectedItemProperty, new Binding(nameof(ViewModel.SelectedItem)));
            panel.Children.Add(joining);
            var spacing = Value(nameof(ViewModel.SecondHordeLength));
            // The spacing box is editable only while IsEnableSecondHordeLength is true.
            spacing.SetBinding(IsEnabledProperty, new Binding(nameof(ViewModel.IsEnableSecondHordeLength)));
            panel.Children.Add(spacing);
            panel.Children.Add(Value(nameof(ViewModel.RotateAngle)));
            var merge = new CheckBox();
            merge.SetBinding(CheckBox.IsCheckedProperty, new Binding(nameof(ViewModel.IsMergeHords)));
            panel.Children.Add(merge);
            panel.Children.Add(CommandButton("Format", nameof(ViewModel.ChangeTextToExternalUnitFormatCommand)));
            panel.Children.Add(CommandButton("Apply", nameof(ViewModel.ApplyCommand)));
            panel.Children.Add(CommandButton("Finish", nameof(ViewModel.FinishCommand)));
            panel.Children.Add(CommandButton("Cancel", nameof(ViewModel.CancelCommand)));
            Content = panel;
        }

        private TextBox Value(string property)
        {
            var value = new TextBox();
            // With ValidatesOnDataErrors set, IDataErrorInfo errors on the bound property are
            // shown as validation errors on the box.
            value.SetBinding(TextBox.TextProperty, new Binding(property) { ValidatesOnDataErrors = true });
            return value;
        }

        private Button CommandButton(string label, string command)
        {
            // The window implements ICloseable, so a command receiving it as its parameter can
            // close it.
            var button = new Button { Content = label, CommandParameter = this };
            button.SetBinding(Button.CommandProperty, new Binding(command));
            return button;
        }
    }
}

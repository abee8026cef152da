using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ColorAnalyseCommonSchemas.Entities.ViewDisplayStyleManagerNS.DisplayStyleViewNS.MVVM.View
{
    /// <summary>
    /// The window that asks before the view's display style is changed. Its layout is not in the
    /// first commit: the window is built in code, bound to its view model (DialogViewModel: its message,
    /// the choice to save, OK and Cancel), and refreshing it closes it.
    /// </summary>
    public class DisplayStyleWindow : Window, IRefreshCommand
    {
        public DisplayStyleWindow()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            SetBinding(TitleProperty, new Binding(nameof(DialogViewModel.WindowTitle)));

            var panel = new StackPanel { Margin = new Thickness(10) };
            var message = new TextBlock();
            // The message with its link comes as inlines, which a TextBlock takes only in code: they are
            // put in when the view model is set (the caller sets DataContext after construction).
            DataContextChanged += (sender, e) =>
            {
                message.Inlines.Clear();
                if (e.NewValue is DialogViewModel viewModel && viewModel.InlineCollection != null)
                    message.Inlines.AddRange(viewModel.InlineCollection);
            };
            panel.Children.Add(message);
            var saveChoice = new CheckBox();
            saveChoice.SetBinding(ContentProperty, new Binding(nameof(DialogViewModel.CheckBoxText)));
            saveChoice.SetBinding(CheckBox.IsCheckedProperty, new Binding(nameof(DialogViewModel.IsChecked)));
            panel.Children.Add(saveChoice);
            panel.Children.Add(CommandButton(nameof(DialogViewModel.OkButtonText), nameof(DialogViewModel.OkCommand)));
            panel.Children.Add(CommandButton(nameof(DialogViewModel.CancelButtonText), nameof(DialogViewModel.CancelCommand)));
            Content = panel;
        }

        private Button CommandButton(string label, string command)
        {
            var button = new Button { CommandParameter = this };
            button.SetBinding(ContentProperty, new Binding(label));
            button.SetBinding(Button.CommandProperty, new Binding(command));
            return button;
        }

        void IRefreshCommand.Execute()
        {
            Close();
        }
    }
}

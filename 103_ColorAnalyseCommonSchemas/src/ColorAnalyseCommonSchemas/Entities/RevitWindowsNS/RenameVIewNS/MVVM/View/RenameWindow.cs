using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ColorAnalyseCommonSchemas.Entities.MultilangManagerNS;
using ColorAnalyseCommonSchemas.IoCContainerNS;

namespace ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.RenameVIewNS.MVVM.View
{
    /// <summary>
    /// The window that names or renames a scheme. Its layout is not in the first commit: the window
    /// is built in code, bound to its view model (RenameDialogViewModel: the new name, OK and
    /// Cancel), and refreshing it closes it.
    /// </summary>
    public class RenameWindow : Window, IRefreshCommand
    {
        public RenameWindow()
        {
            var texts = IoCContainer.ResolveMain<IMultilangProvider>();
            SizeToContent = SizeToContent.WidthAndHeight;
            SetBinding(TitleProperty, new Binding(nameof(RenameDialogViewModel.Title)));

            var panel = new StackPanel { Margin = new Thickness(10) };
            var newName = new TextBox();
            newName.SetBinding(TextBox.TextProperty, new Binding(nameof(RenameDialogViewModel.NewName)) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            panel.Children.Add(newName);
            panel.Children.Add(CommandButton(texts.GetText(MultiLangKey.BtnOk), nameof(RenameDialogViewModel.OkCommand)));
            panel.Children.Add(CommandButton(texts.GetText(MultiLangKey.BtnCancel), nameof(RenameDialogViewModel.CancelCommand)));
            Content = panel;
        }

        private Button CommandButton(string label, string command)
        {
            var button = new Button { Content = label, CommandParameter = this };
            button.SetBinding(Button.CommandProperty, new Binding(command));
            return button;
        }

        void IRefreshCommand.Execute()
        {
            Close();
        }
    }
}

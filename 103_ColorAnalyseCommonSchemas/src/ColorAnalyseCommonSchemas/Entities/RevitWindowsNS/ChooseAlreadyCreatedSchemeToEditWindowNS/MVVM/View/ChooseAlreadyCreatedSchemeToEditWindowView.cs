using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ColorAnalyseCommonSchemas.Entities.MultilangManagerNS;
using ColorAnalyseCommonSchemas.IoCContainerNS;

namespace ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.ChooseAlreadyCreatedSchemeToEditWindowNS.MVVM.View
{
    /// <summary>
    /// The window that lists the analyses already made, to edit one or make a new one. Its layout
    /// is not in the first commit: the window is built in code, bound to its view model
    /// (AnalysisViewModel: the type filter, the analyses, OK, Create new and Cancel), and
    /// refreshing it closes it.
    /// </summary>
    public class ChooseAlreadyCreatedSchemeToEditWindowView : Window, IRefreshCommand
    {
        public ChooseAlreadyCreatedSchemeToEditWindowView()
        {
            var texts = IoCContainer.ResolveMain<IMultilangProvider>();
            SizeToContent = SizeToContent.WidthAndHeight;

            var panel = new StackPanel { Margin = new Thickness(10) };
            var types = new ComboBox();
            types.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(AnalysisViewModel.DisplayAnalysTypes)));
            types.SetBinding(ComboBox.SelectedItemProperty, new Binding(nameof(AnalysisViewModel.SelectedDisplayAnalysType)));
            panel.Children.Add(types);
            var analyses = new ListBox { DisplayMemberPath = nameof(AnalysisEntry.Name) };
            analyses.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(AnalysisViewModel.ListBoxItems)));
            analyses.SetBinding(ListBox.SelectedItemProperty, new Binding(nameof(AnalysisViewModel.SelectedListBoxItem)));
            panel.Children.Add(analyses);
            var ok = CommandButton(texts.GetText(MultiLangKey.BtnOk), nameof(AnalysisViewModel.OkCommand));
            ok.SetBinding(IsEnabledProperty, new Binding(nameof(AnalysisViewModel.IsOkEnabled)));
            panel.Children.Add(ok);
            panel.Children.Add(CommandButton(texts.GetText(MultiLangKey.BtnCreateNewRange), nameof(AnalysisViewModel.CreateNewCommand)));
            panel.Children.Add(CommandButton(texts.GetText(MultiLangKey.BtnCancel), nameof(AnalysisViewModel.CancelCommand)));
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

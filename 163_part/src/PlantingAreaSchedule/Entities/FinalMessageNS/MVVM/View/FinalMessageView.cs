using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using PlantingAreaSchedule.Entities.MultilangManagerNS;

namespace PlantingAreaSchedule.Entities.FinalMessageNS.MVVM.View
{
    /// <summary>
    /// The message after a run (its view model is CategoryFilterViewModel): the text, and OK, which
    /// closes the window through the view model's command.
    /// </summary>
    internal sealed class FinalMessageView : Window, ICommandRunner
    {
        public FinalMessageView()
        {
            var translator = ServiceLocator.GetService<ITextTranslator>();
            Title = translator.Translate2(MultiLangKey.BaseScheduleName);
            SizeToContent = SizeToContent.WidthAndHeight;

            var text = new TextBlock { Margin = new Thickness(10) };
            text.SetBinding(TextBlock.TextProperty, new Binding(nameof(CategoryFilterViewModel.CategoriesText)));
            var ok = new Button { Content = translator.Translate2(MultiLangKey.BtnOk), IsDefault = true, CommandParameter = this };
            ok.SetBinding(Button.CommandProperty, new Binding(nameof(CategoryFilterViewModel.OkCommand)));

            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(text);
            panel.Children.Add(ok);
            Content = panel;
        }
    }
}

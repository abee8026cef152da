using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using PlantingAreaSchedule.Entities.MultilangManagerNS;

namespace PlantingAreaSchedule.Entities.RecreateImagesMessageNS.MVVM.View
{
    /// <summary>
    /// The question whether schedule images are created again (its view model is
    /// ScheduleChoiceViewModel): recreate all, preserve the current ones, and whether the choice is kept.
    /// </summary>
    internal sealed class RecreateImagesMessageView : Window, ICommandRunner
    {
        public RecreateImagesMessageView()
        {
            var translator = ServiceLocator.GetService<ITextTranslator>();
            Title = translator.Translate2(MultiLangKey.BaseScheduleName);
            SizeToContent = SizeToContent.WidthAndHeight;

            var recreate = new Button { Content = translator.Translate2(MultiLangKey.BtnRecreateImages), CommandParameter = this };
            recreate.SetBinding(Button.CommandProperty, new Binding(nameof(ScheduleChoiceViewModel.RebuildAllCommand)));
            var preserve = new Button { Content = translator.Translate2(MultiLangKey.BtnPreserveCurrentImages), IsDefault = true, CommandParameter = this };
            preserve.SetBinding(Button.CommandProperty, new Binding(nameof(ScheduleChoiceViewModel.PreserveCurrentCommand)));
            var saveChoice = new CheckBox { Content = translator.Translate2(MultiLangKey.ChckBoxSaveChoice) };
            saveChoice.SetBinding(CheckBox.IsCheckedProperty, new Binding(nameof(ScheduleChoiceViewModel.SaveChoice)));

            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = translator.Translate2(MultiLangKey.TxtBlckRecreateImages) });
            panel.Children.Add(recreate);
            panel.Children.Add(preserve);
            panel.Children.Add(saveChoice);
            Content = panel;
        }
    }
}

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using PlantingAreaSchedule.Entities.MultilangManagerNS;

namespace PlantingAreaSchedule.Entities.SettingsWindowNS.MVVM.View
{
    /// <summary>
    /// The schedule's settings window (its view model is ScheduleOptionsViewModel): the optional
    /// columns, itemising and grouping, the note on several categories, OK and Cancel.
    /// </summary>
    internal sealed class SettingsWindowView : Window, ICommandRunner
    {
        private readonly ITextTranslator translator = ServiceLocator.GetService<ITextTranslator>();

        public SettingsWindowView()
        {
            Title = translator.Translate2(MultiLangKey.BaseScheduleName);
            SizeToContent = SizeToContent.WidthAndHeight;

            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = translator.Translate2(MultiLangKey.HdrMandatoryFields) });
            panel.Children.Add(new TextBlock { Text = translator.Translate2(MultiLangKey.LbPlantMixName) + ", " + translator.Translate2(MultiLangKey.LbPlantingArea) });
            panel.Children.Add(Option(MultiLangKey.LbPlantMix, nameof(ScheduleOptionsViewModel.IsPlantMix)));
            panel.Children.Add(Option(MultiLangKey.LbFamilyThumbnail, nameof(ScheduleOptionsViewModel.IsThumbnail)));
            panel.Children.Add(Option(MultiLangKey.LbTotalPlantCount, nameof(ScheduleOptionsViewModel.IsTotalPlantCount)));
            panel.Children.Add(Option(MultiLangKey.Density, nameof(ScheduleOptionsViewModel.IsDensity)));
            panel.Children.Add(Option(MultiLangKey.LbSpacing, nameof(ScheduleOptionsViewModel.IsSpacing)));
            panel.Children.Add(Option(MultiLangKey.LbPlantCount, nameof(ScheduleOptionsViewModel.IsPlantCount)));
            panel.Children.Add(Option(MultiLangKey.ItemizeEveryInstance, nameof(ScheduleOptionsViewModel.IsItemiseEveryInstance)));
            var group = Option(MultiLangKey.GroupByMixName, nameof(ScheduleOptionsViewModel.IsGroupByMixName));
            group.SetBinding(IsEnabledProperty, new Binding(nameof(ScheduleOptionsViewModel.IsGroupByMixTypeEnabled)));
            panel.Children.Add(group);
            var categories = new TextBlock { Text = translator.Translate2(MultiLangKey.TxtBlckDifferentCategories) };
            categories.SetBinding(VisibilityProperty, new Binding(nameof(ScheduleOptionsViewModel.MultiCategoryPartVisibility)));
            panel.Children.Add(categories);
            panel.Children.Add(CommandButton(MultiLangKey.BtnOk, nameof(ScheduleOptionsViewModel.OkCommand), true));
            panel.Children.Add(CommandButton(MultiLangKey.BtnCancel, nameof(ScheduleOptionsViewModel.CancelCommand), false));
            Content = panel;
        }

        private CheckBox Option(MultiLangKey label, string property)
        {
            var option = new CheckBox { Content = translator.Translate2(label) };
            option.SetBinding(CheckBox.IsCheckedProperty, new Binding(property));
            return option;
        }

        private Button CommandButton(MultiLangKey label, string command, bool isDefault)
        {
            var button = new Button { Content = translator.Translate2(label), IsDefault = isDefault, IsCancel = !isDefault, CommandParameter = this };
            button.SetBinding(Button.CommandProperty, new Binding(command));
            return button;
        }
    }
}

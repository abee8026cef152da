using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ColorAnalyseCommonSchemas.Entities.MultilangManagerNS;
using ColorAnalyseCommonSchemas.IoCContainerNS;
using EnvironmentTextBox;

namespace ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.EditAnalysSchemeWindowNS.MVVM.View
{
    /// <summary>
    /// The window that edits the analysis schemes. Its layout is not in the first commit: the
    /// window is built in code, bound to its view model (ColorSchemeEditorViewModel: the analysis
    /// type, the schemes with rename, duplicate and delete, the scheme's base, bounds, rule and
    /// colours, recalculate, apply, OK and cancel), and refreshing it closes it.
    /// </summary>
    public class EditAnalysSchemeWindowView : Window, IRefreshCommand
    {
        private readonly IMultilangProvider texts = IoCContainer.ResolveMain<IMultilangProvider>();

        public EditAnalysSchemeWindowView()
        {
            SizeToContent = SizeToContent.WidthAndHeight;

            var panel = new StackPanel { Margin = new Thickness(10) };
            var type = Choice(nameof(ColorSchemeEditorViewModel.AnalysTypeElements), nameof(ColorSchemeEditorViewModel.SelectedAnalysTypeElement));
            type.SetBinding(IsEnabledProperty, new Binding(nameof(ColorSchemeEditorViewModel.IsAnalysTypeComboBoxAvailable)));
            panel.Children.Add(type);
            panel.Children.Add(Choice(nameof(ColorSchemeEditorViewModel.CurrentSchemas), nameof(ColorSchemeEditorViewModel.SelectedSchema)));
            panel.Children.Add(CommandButton(MultiLangKey.BtnRename, nameof(ColorSchemeEditorViewModel.RenameCommand)));
            panel.Children.Add(CommandButton(MultiLangKey.BtnDuplicate, nameof(ColorSchemeEditorViewModel.DuplicateCommand)));
            var delete = CommandButton(MultiLangKey.BtnDelete, nameof(ColorSchemeEditorViewModel.DeleteCommand));
            delete.SetBinding(IsEnabledProperty, new Binding(nameof(ColorSchemeEditorViewModel.IsDeleteButtonEnabled)));
            panel.Children.Add(delete);
            var elevationBase = Choice(nameof(ColorSchemeEditorViewModel.ElevationBaseItems), nameof(ColorSchemeEditorViewModel.SelectedElevationBaseItem));
            elevationBase.SetBinding(IsEnabledProperty, new Binding(nameof(ColorSchemeEditorViewModel.IsElevationBaseComboBoxAvailable)));
            panel.Children.Add(elevationBase);
            panel.Children.Add(Value(nameof(ColorSchemeEditorViewModel.StartValue)));
            panel.Children.Add(Value(nameof(ColorSchemeEditorViewModel.EndValue)));
            panel.Children.Add(Choice(nameof(ColorSchemeEditorViewModel.SchemaCreationRuleElements), nameof(ColorSchemeEditorViewModel.SelectedSchemaCreationRuleElement)));
            var numberOfRanges = new TextBox();
            numberOfRanges.SetBinding(TextBox.TextProperty, new Binding(nameof(ColorSchemeEditorViewModel.NumberOfRanges)));
            panel.Children.Add(numberOfRanges);
            panel.Children.Add(Value(nameof(ColorSchemeEditorViewModel.RangeInterval)));
            panel.Children.Add(Choice(nameof(ColorSchemeEditorViewModel.ColorSchemes), nameof(ColorSchemeEditorViewModel.SelectedColorScheme)));
            var recalculate = CommandButton(MultiLangKey.BtnRecalculateValues, nameof(ColorSchemeEditorViewModel.RecalculateCommand));
            recalculate.SetBinding(IsEnabledProperty, new Binding(nameof(ColorSchemeEditorViewModel.IsRecalculateSchemeEnabled)));
            panel.Children.Add(recalculate);
            var apply = CommandButton(MultiLangKey.BtnApply, nameof(ColorSchemeEditorViewModel.ApplyCommand));
            apply.SetBinding(IsEnabledProperty, new Binding(nameof(ColorSchemeEditorViewModel.IsApplyEnabled)));
            panel.Children.Add(apply);
            panel.Children.Add(CommandButton(MultiLangKey.BtnOk, nameof(ColorSchemeEditorViewModel.OkCommand)));
            panel.Children.Add(CommandButton(MultiLangKey.BtnCancel, nameof(ColorSchemeEditorViewModel.CancelCommand)));
            Content = panel;
        }

        private ComboBox Choice(string items, string selected)
        {
            var choice = new ComboBox { DisplayMemberPath = "Name" };
            choice.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(items));
            choice.SetBinding(ComboBox.SelectedItemProperty, new Binding(selected));
            return choice;
        }

        private EnvTextBox Value(string property)
        {
            var value = new EnvTextBox();
            value.SetBinding(EnvTextBox.RevitDocumentProperty, new Binding(nameof(ColorSchemeEditorViewModel.Document)));
            value.SetBinding(EnvTextBox.UnitTypeProperty, new Binding(nameof(ColorSchemeEditorViewModel.InternalUnitTypeForEnvBoxes)));
            value.SetBinding(EnvTextBox.InternalValueProperty, new Binding(property));
            return value;
        }

        private Button CommandButton(MultiLangKey label, string command)
        {
            var button = new Button { Content = texts.GetText(label), CommandParameter = this };
            button.SetBinding(Button.CommandProperty, new Binding(command));
            return button;
        }

        void IRefreshCommand.Execute()
        {
            Close();
        }
    }
}

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ArrangeWalls.BL.UIControl;
using ArrangeWalls.Commands;
using ArrangeWalls.Common;
using ArrangeWalls.UI.ViewModels;
using Autodesk.Revit.UI;
using EnvironmentTextBox;

namespace ArrangeWalls.UI.Views
{
    /// <summary>
    /// The modeless arrange window: the selection mode, the wall and length-pattern settings, and OK. Choosing a mode
    /// starts picking in that mode and OK arranges: each sets the control handler's action and raises its external
    /// event, as the handler runs only in the host's API context. Closing the window ends the command's run.
    /// </summary>
    public class ArrangeWallsWindow : Window
    {
        private readonly UIApplication _uiApp;
        private UIControlHandler _handler;

        public RadioButton RbManualSelectionMode = new RadioButton { GroupName = "Selection" };
        public RadioButton RbPatternMode = new RadioButton { GroupName = "Selection" };
        public EnvTextBox TbMinWallHeightPattern = new EnvTextBox();
        public EnvTextBox TbWallDimensionsPattern = new EnvTextBox();
        public EnvTextBox TbFormationStepPattern = new EnvTextBox();
        public EnvTextBox TbFormationStepRoundingPattern = new EnvTextBox();
        public EnvTextBox TbReferencedBottomPattern = new EnvTextBox();
        public EnvTextBox TbMasterPartPattern = new EnvTextBox();
        public EnvTextBox TbResidualPattern = new EnvTextBox();

        public ArrangeWallsWindow(UIApplication uiApp)
        {
            _uiApp = uiApp;
            Title = LocalizationHelper.Translate("frmTitle");
            MinHeight = 520;
            SizeToContent = SizeToContent.Width;

            RbManualSelectionMode.Content = LocalizationHelper.Translate("rbManualSelection");
            RbPatternMode.Content = LocalizationHelper.Translate("rbAutomaticSelection");
            RbManualSelectionMode.Checked += (sender, e) => SelectMode(true, ArrangeWallsAction.ManualSelection);
            RbPatternMode.Checked += (sender, e) => SelectMode(false, ArrangeWallsAction.AutoSelection);

            var analyzeLinks = new CheckBox { Content = LocalizationHelper.Translate("cbAnalyzeAdjacentSurfacesFromLinks") };
            analyzeLinks.SetBinding(CheckBox.IsCheckedProperty, new Binding(nameof(ArrangeWallsViewModel.AnalyzeLinks)) { Mode = BindingMode.TwoWay });
            var lengthPattern = new CheckBox { Content = LocalizationHelper.Translate("cbEnableLengthPattern") };
            lengthPattern.SetBinding(CheckBox.IsCheckedProperty, new Binding(nameof(ArrangeWallsViewModel.IsEnableLengthPattern)) { Mode = BindingMode.TwoWay });

            var ok = new Button { Content = LocalizationHelper.Translate("btnOk"), IsDefault = true };
            ok.SetBinding(IsEnabledProperty, new Binding(nameof(ArrangeWallsViewModel.IsOkButtonEnabled)));
            ok.Click += (sender, e) => Raise(ArrangeWallsAction.Arrange);
            var cancel = new Button { Content = LocalizationHelper.Translate("btnCancel"), IsCancel = true };
            cancel.Click += (sender, e) => Close();

            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(RbManualSelectionMode);
            panel.Children.Add(RbPatternMode);
            panel.Children.Add(analyzeLinks);
            AddField(panel, "lbMinimumHeight", TbMinWallHeightPattern);
            AddField(panel, "lbDepth", TbWallDimensionsPattern);
            AddField(panel, "lbStepOffset", TbFormationStepPattern);
            AddField(panel, "lbStepRoundOff", TbFormationStepRoundingPattern);
            AddField(panel, "lbDistanceToReference", TbReferencedBottomPattern);
            panel.Children.Add(lengthPattern);
            AddField(panel, "lbMainPart", TbMasterPartPattern);
            AddField(panel, "lbLeftOver", TbResidualPattern);
            panel.Children.Add(ok);
            panel.Children.Add(cancel);
            Content = panel;

            Closed += (sender, e) =>
            {
                ArrangeWallsCommand.IsStarted = false;
                _handler?.Close();
            };
        }

        private static void AddField(Panel panel, string label, EnvTextBox textBox)
        {
            panel.Children.Add(new Label { Content = LocalizationHelper.Translate(label) });
            panel.Children.Add(textBox);
        }

        private void Raise(ArrangeWallsAction action)
        {
            UIControlHandler.ArrangeAction = action;
            UIControlHandler.Instance?.Raise();
        }

        private void SelectMode(bool isManualSelection, ArrangeWallsAction action)
        {
            if (DataContext is ArrangeWallsViewModel viewModel)
                viewModel.IsManualSelection = isManualSelection;
            Raise(action);
        }

        public void SetUIControlHandler(UIControlHandler handler)
        {
            _handler = handler;
        }
    }
}

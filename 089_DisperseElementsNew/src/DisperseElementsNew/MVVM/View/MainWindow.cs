using System.Windows;
using System.Windows.Controls;
using DisperseElementsNew.Properties;

namespace DisperseElementsNew.MVVM.View
{
    /// <summary>
    /// The scatter tool's window (its view model is its DataContext): the family list (bic), the
    /// placement settings, the panel of the current mode and the preview history (bih). It opens at the host's window and
    /// is disabled while the host works on a request.
    /// </summary>
    public class MainWindow : Window
    {
        internal ComboBox bic;
        internal ListView bih;

        public MainWindow(Autodesk.Revit.UI.UIApplication uiApplication)
        {
            bic = new ComboBox();
            bih = new ListView();
            bih.SetBinding(ItemsControl.ItemsSourceProperty, "PreviewHistory");
            bih.SetBinding(ListView.SelectedItemProperty, "SelectedHistoryElement");
            var placementMethods = new ComboBox { DisplayMemberPath = "Name", SelectedValuePath = "PlacementType" };
            placementMethods.SetBinding(ItemsControl.ItemsSourceProperty, "PlacementMethods");
            placementMethods.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedValueProperty, new System.Windows.Data.Binding("PlacementMethod") { Mode = System.Windows.Data.BindingMode.TwoWay });
            placementMethods.SetBinding(IsEnabledProperty, "IsPlacementMethodComboboxEnabled");
            var levels = new ComboBox { DisplayMemberPath = "Name" };
            levels.SetBinding(ItemsControl.ItemsSourceProperty, "LevelElements");
            levels.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new System.Windows.Data.Binding("SelectedLevelElement") { Mode = System.Windows.Data.BindingMode.TwoWay });
            var offsetFromLevel = new EnvironmentTextBox.EnvTextBox { ToolTip = LocalizedStrings.lbOffsetFromLevel };
            offsetFromLevel.SetBinding(EnvironmentTextBox.EnvTextBox.RevitDocumentProperty, "RevitDocument");
            offsetFromLevel.SetBinding(EnvironmentTextBox.EnvTextBox.InternalValueProperty, "OffsetFromLevel");
            var findMyHost = new CheckBox { Content = LocalizedStrings.lbFindMyHost };
            findMyHost.SetBinding(CheckBox.IsCheckedProperty, "IsFindMyHost");
            findMyHost.SetBinding(IsEnabledProperty, "IsFindMyHostEnabled");
            var offsetFromBoundary = new EnvironmentTextBox.EnvTextBox { ToolTip = LocalizedStrings.lbOffsetInsideBoundary };
            offsetFromBoundary.SetBinding(EnvironmentTextBox.EnvTextBox.RevitDocumentProperty, "RevitDocument");
            offsetFromBoundary.SetBinding(EnvironmentTextBox.EnvTextBox.InternalValueProperty, "OffsetFromBoundary");
            var gridLength = new EnvironmentTextBox.EnvTextBox { ToolTip = LocalizedStrings.lbLengthDistance };
            gridLength.SetBinding(EnvironmentTextBox.EnvTextBox.RevitDocumentProperty, "RevitDocument");
            gridLength.SetBinding(EnvironmentTextBox.EnvTextBox.InternalValueProperty, "GridLength");
            gridLength.SetBinding(EnvironmentTextBox.EnvTextBox.AdditionalActionsProperty, "IsValidGridValueCommand");
            var gridWidth = new EnvironmentTextBox.EnvTextBox { ToolTip = LocalizedStrings.lbWidthDistance };
            gridWidth.SetBinding(EnvironmentTextBox.EnvTextBox.RevitDocumentProperty, "RevitDocument");
            gridWidth.SetBinding(EnvironmentTextBox.EnvTextBox.InternalValueProperty, "GridWidth");
            gridWidth.SetBinding(EnvironmentTextBox.EnvTextBox.AdditionalActionsProperty, "IsValidGridValueCommand");
            var sameSides = new CheckBox { Content = LocalizedStrings.cbAltogether };
            sameSides.SetBinding(CheckBox.IsCheckedProperty, "IsWidthAndLengthSame");
            var gridRotation = new Slider { ToolTip = LocalizedStrings.lbPatternAngle };
            gridRotation.SetBinding(Slider.MinimumProperty, "MinAngle");
            gridRotation.SetBinding(Slider.MaximumProperty, "MaxAngle");
            gridRotation.SetBinding(Slider.ValueProperty, "GridRotation");
            var randomRotation = new CheckBox { Content = LocalizedStrings.lbRandomRotation };
            randomRotation.SetBinding(CheckBox.IsCheckedProperty, "IsRandomRotation");
            var rotationAngle = new EnvironmentTextBox.EnvTextBox { ToolTip = LocalizedStrings.lbSetAngle, UnitType = InternalUnitType.Angle };
            rotationAngle.SetBinding(EnvironmentTextBox.EnvTextBox.RevitDocumentProperty, "RevitDocument");
            rotationAngle.SetBinding(EnvironmentTextBox.EnvTextBox.InternalValueProperty, "RotationAngle");
            var noOverlap = new EnvironmentTextBox.EnvTextBox { ToolTip = LocalizedStrings.tbNoOverlap };
            noOverlap.SetBinding(EnvironmentTextBox.EnvTextBox.RevitDocumentProperty, "RevitDocument");
            noOverlap.SetBinding(EnvironmentTextBox.EnvTextBox.InternalValueProperty, "NoOverlap");
            noOverlap.SetBinding(EnvironmentTextBox.EnvTextBox.AdditionalActionsProperty, "IsValidNoOverlapValueCommand");
            var count = new TextBox { ToolTip = LocalizedStrings.lbNumberOfElements };
            count.SetBinding(TextBox.TextProperty, "RandomNumberOfElements");
            var randomizing = new TextBox { ToolTip = LocalizedStrings.lbRandomizing };
            randomizing.SetBinding(TextBox.TextProperty, "Randomizing");
            var createAssembly = new CheckBox { Content = LocalizedStrings.lbCombineElements };
            createAssembly.SetBinding(CheckBox.IsCheckedProperty, "CreateAssembly");
            var panel = new ContentControl();
            panel.SetBinding(ContentControl.ContentProperty, "AreaSelectionPanel");
            Content = new StackPanel { Children = { bic, placementMethods, levels, offsetFromLevel, findMyHost, offsetFromBoundary, gridLength, gridWidth, sameSides, gridRotation, randomRotation, rotationAngle, noOverlap, count, randomizing, createAssembly, panel, bih } };
            WindowInterop.PlaceWindowAtRevitLocation(uiApplication, this);
        }

        public void Disable() => IsEnabled = false;

        public void Enable() => IsEnabled = true;
    }
}

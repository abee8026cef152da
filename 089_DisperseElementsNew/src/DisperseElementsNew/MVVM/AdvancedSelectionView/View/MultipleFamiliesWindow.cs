using System.Windows;
using System.Windows.Controls;
using DisperseElementsNew.MVVM.VM;
using DisperseElementsNew.Properties;

namespace DisperseElementsNew.MVVM.AdvancedSelectionView.View
{
    /// <summary>
    /// The window of a family mix (its view model, MultipleFamiliesViewModel, is its DataContext):
    /// one grid row per family type with its spacing, amount and share; an amount is at least
    /// MinAmountValue. Below the grid: pick on screen, reset the list, select or reset the planting
    /// group, whether the mix follows the group, and Apply and Cancel.
    /// </summary>
    public class MultipleFamiliesWindow : Window, ICloseable
    {
        public DataGrid FamiliesGrid;

        public int MinAmountValue = 1;

        public MultipleFamiliesWindow(Autodesk.Revit.UI.UIApplication uiApplication)
        {
            FamiliesGrid = new DataGrid { AutoGenerateColumns = false };
            var familyColumn = new DataGridComboBoxColumn { Header = LocalizedStrings.dgtcSelectElementToScatter, DisplayMemberPath = "SymbName", SelectedItemBinding = new System.Windows.Data.Binding("SelectedElement") { Mode = System.Windows.Data.BindingMode.TwoWay } };
            var rowFamilies = new Style(typeof(ComboBox));
            rowFamilies.Setters.Add(new Setter(ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding("FamilySymbolsList")));
            familyColumn.ElementStyle = rowFamilies;
            familyColumn.EditingElementStyle = rowFamilies;
            FamiliesGrid.Columns.Add(familyColumn);
            FamiliesGrid.Columns.Add(new DataGridTextColumn { Header = LocalizedStrings.dgtcNoOverlap, Binding = new System.Windows.Data.Binding("NoOverlap") });
            FamiliesGrid.Columns.Add(new DataGridTextColumn { Binding = new System.Windows.Data.Binding("Amount") });
            FamiliesGrid.Columns.Add(new DataGridTextColumn { Binding = new System.Windows.Data.Binding("Ratio") });
            FamiliesGrid.SetBinding(ItemsControl.ItemsSourceProperty, "RowList");
            var pick = new Button { Content = LocalizedStrings.btnPickOnScreen };
            pick.SetBinding(Button.CommandProperty, "PickOnScreenCommand");
            var resetList = new Button { Content = LocalizedStrings.btnResetList };
            resetList.SetBinding(Button.CommandProperty, "ResetListCommand");
            var selectGroup = new Button { Content = LocalizedStrings.btnSelectPlantingGroup };
            selectGroup.SetBinding(Button.CommandProperty, "SelectPlantingGroupCommand");
            var resetGroup = new Button { Content = LocalizedStrings.btnResetPlantingGroup };
            resetGroup.SetBinding(Button.CommandProperty, "ResetPlantingGroupCommand");
            var followGroup = new CheckBox { Content = LocalizedStrings.tbAutomaticallyRebuildScatter };
            followGroup.SetBinding(CheckBox.IsCheckedProperty, "AutomaticallyUpdateByPlantingGroup");
            var apply = new Button { Content = LocalizedStrings.btnApply, CommandParameter = this };
            apply.SetBinding(Button.CommandProperty, "ApplyCommand");
            var cancel = new Button { Content = LocalizedStrings.btnCancel, CommandParameter = this };
            cancel.SetBinding(Button.CommandProperty, "CancelCommand");
            Content = new StackPanel { Children = { FamiliesGrid, pick, resetList, selectGroup, resetGroup, followGroup, apply, cancel } };
            WindowInterop.PlaceWindowAtRevitLocation(uiApplication, this);
        }

        public void Disable() => IsEnabled = false;

        public void Enable() => IsEnabled = true;
    }
}

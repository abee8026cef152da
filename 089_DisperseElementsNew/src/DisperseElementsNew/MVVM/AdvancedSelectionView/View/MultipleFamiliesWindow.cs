using System.Windows;
using System.Windows.Controls;
using DisperseElementsNew.MVVM.VM;

namespace DisperseElementsNew.MVVM.AdvancedSelectionView.View
{
    /// <summary>
    /// The window of a family mix (its view model, MultipleFamiliesViewModel, is its DataContext):
    /// one grid row per family type with its spacing, amount and share; an amount is at least
    /// MinAmountValue.
    /// </summary>
    public class MultipleFamiliesWindow : Window, ICloseable
    {
        public DataGrid FamiliesGrid;

        public int MinAmountValue = 1;

        public MultipleFamiliesWindow(Autodesk.Revit.UI.UIApplication uiApplication)
        {
            FamiliesGrid = new DataGrid { AutoGenerateColumns = false };
            FamiliesGrid.Columns.Add(new DataGridTextColumn { Binding = new System.Windows.Data.Binding("SelectedElement.SymbName") });
            FamiliesGrid.Columns.Add(new DataGridTextColumn { Binding = new System.Windows.Data.Binding("Amount") });
            FamiliesGrid.Columns.Add(new DataGridTextColumn { Binding = new System.Windows.Data.Binding("Ratio") });
            FamiliesGrid.SetBinding(ItemsControl.ItemsSourceProperty, "RowList");
            Content = FamiliesGrid;
            WindowInterop.PlaceWindowAtRevitLocation(uiApplication, this);
        }

        public void Disable() => IsEnabled = false;

        public void Enable() => IsEnabled = true;
    }
}

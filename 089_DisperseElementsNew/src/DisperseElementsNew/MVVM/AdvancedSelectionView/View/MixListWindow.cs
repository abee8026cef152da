using System.Windows;
using System.Windows.Controls;
using DisperseElementsNew.MVVM.VM;

namespace DisperseElementsNew.MVVM.AdvancedSelectionView.View
{
    /// <summary>
    /// The dialog that lists the document's planting groups (its view model, PlanningGroupsViewModel,
    /// is its DataContext); the chosen group is its SelectedGroup.
    /// </summary>
    public class MixListWindow : Window, ICloseable
    {
        public MixListWindow(Autodesk.Revit.UI.UIApplication uiApplication)
        {
            var list = new ListBox { DisplayMemberPath = "Name" };
            list.SetBinding(ItemsControl.ItemsSourceProperty, "PlangingGroups");
            list.SetBinding(ListBox.SelectedItemProperty, "SelectedGroup");
            Content = list;
            WindowInterop.PlaceWindowAtRevitLocation(uiApplication, this);
        }
    }
}

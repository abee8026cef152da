using System.Windows;
using System.Windows.Controls;
using DisperseElementsNew.MVVM.VM;
using DisperseElementsNew.Properties;

namespace DisperseElementsNew.MVVM.AdvancedSelectionView.View
{
    /// <summary>
    /// The dialog that lists the document's planting groups (its view model, PlanningGroupsViewModel,
    /// is its DataContext); the chosen group is its SelectedGroup, taken by Apply; Cancel drops it.
    /// </summary>
    public class MixListWindow : Window, ICloseable
    {
        public MixListWindow(Autodesk.Revit.UI.UIApplication uiApplication)
        {
            var list = new ListBox { DisplayMemberPath = "Name" };
            list.SetBinding(ItemsControl.ItemsSourceProperty, "PlangingGroups");
            list.SetBinding(ListBox.SelectedItemProperty, "SelectedGroup");
            var apply = new Button { Content = LocalizedStrings.btnApply, CommandParameter = this };
            apply.SetBinding(Button.CommandProperty, "ApplyCommand");
            var cancel = new Button { Content = LocalizedStrings.btnCancel, CommandParameter = this };
            cancel.SetBinding(Button.CommandProperty, "CancelCommand");
            Content = new StackPanel { Children = { list, apply, cancel } };
            WindowInterop.PlaceWindowAtRevitLocation(uiApplication, this);
        }
    }
}

/*
 * Code-behind for the civil-element dialog window that checks the material name in a row when its
 * control loses focus. The handler takes the row's ViewItem from the control's DataContext and
 * accepts a name found in TempMaterialList. Otherwise it warns and puts focus back on the control.
 * It does not warn when focus went nowhere, to the button named CancelButton, or to a button in
 * the same parent as the control.
 */
#region Usings

using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.Revit.UI;
using InsertCivilData.Entities.Views.Misc.Components;
using InsertCivilData.IoC;
using TextBox = System.Windows.Controls.TextBox;

#endregion

namespace InsertCivilData.Entities.Views.CivilElementViewNS.MVVM.View
{
    /// <summary>
    /// Interaction logic for CivilElementView.xaml
    /// </summary>
    public partial class CivilElementView : ICloseable
    {

        public CivilElementView()
        {
            Icon = IoC.IoCContainer.ResolveMain<MultilangManagerNS.IMultiLangManager>().GetIconImageSource();
            Microsoft.Xaml.Behaviors.DefaultTriggerAttribute defaultTriggerAttribute = new Microsoft.Xaml.Behaviors.DefaultTriggerAttribute(typeof(System.Windows.Trigger), typeof(Microsoft.Xaml.Behaviors.TriggerBase), null);
            InitializeComponent();
            
        }

        #region Event Handlers

        private void UIElement_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (sender == null)
            {
                return;
            }

            // Both casts are soft, so a sender that is not a Control, or whose DataContext is not
            // a ViewItem, ends the check without a message.
            var viewItem = (sender as Control)?.DataContext as MainViewItemNS.ViewItem;
            if (viewItem == null)
            {
                return;
            }

            if (IsSelectedMaterialNameValid(viewItem))
            {
                return;
            }

            var parent = (sender as Control).Parent;
            if (NewFocusInValid(parent))
            {
                return;
            }

            TaskDialog.Show("Warning", InsertCivilData.IoC.IoCContainer.ResolveMain<MultilangManagerNS.IMultiLangManager>().GetValue(MultilangManagerNS.MultiLangKey.MaterialNameHasToBeValid));
            // Focus is put back through Dispatcher.BeginInvoke so it runs after the current focus
            // change has finished, instead of competing with it inside LostFocus.
            Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() =>
            {
                (sender as Control)?.Focus();
            }));
        }

        #endregion

        #region Private Methods

        private bool IsSelectedMaterialNameValid(MainViewItemNS.ViewItem viewItem)
        {
            // The match is exact and case-sensitive. A null SelectedMaterialName matches nothing
            // and is treated as invalid.
            return viewItem.TempMaterialList.Any(x => x.Name.Equals(viewItem.SelectedMaterialName));
        }

        private bool NewFocusInValid(DependencyObject dependencyObject)
        {
            var focusedElement = FocusManager.GetFocusedElement(this);
            // A null focused element counts as an allowed move, so losing focus to nothing raises
            // no warning.
            return focusedElement == null || IsCancelButton(focusedElement) || IsSameStackPanelButton(focusedElement, dependencyObject);
        }

        private bool IsCancelButton(IInputElement focusedElement)
        {
            // A focused element that is not a Button falls back to false through the
            // null-coalescing default.
            return (focusedElement as Button)?.Name.Equals("CancelButton") ?? false;
        }

        private bool IsSameStackPanelButton(IInputElement focusedElement, DependencyObject dependencyObject)
        {
            if (!(focusedElement is Button button))
            {
                return false;
            }

            // Compares against the parent of the control that lost focus, so buttons placed next
            // to the field can take focus without the warning.
            return button.Parent == dependencyObject;
        }

        #endregion
    }
}

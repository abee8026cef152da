/*
 * Code-behind for the civil-element window. It takes its icon from the multi-language manager and
 * exposes Close through ICloseable, so callers can close it without knowing the window type. Its
 * helpers check whether the selected material name exists in the item's temporary material list.
 * They also check whether focus has moved to nothing, to the button named CancelButton, or to a
 * button whose parent is a given element.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.Entities.Views.Misc.Components;
using Microsoft.Xaml.Behaviors;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.Views.CivilElementViewNS.MVVM.View;

public partial class CivilElementView : ICloseable
{
    public CivilElementView()
    {
        Icon = IoCContainer.ResolveMain<IMultiLangManager>().GetIconImageSource();
        // Creating this attribute references a type from Microsoft.Xaml.Behaviors, which loads
        // that assembly before InitializeComponent parses the XAML.
        new DefaultTriggerAttribute(typeof(System.Windows.Trigger), typeof(TriggerBase), null);
        InitializeComponent();
    }

    #region Reseting parameters

    private bool IsSelectedMaterialNameValid(ViewItem viewItem)
    {
        // Uses exact, case-sensitive string Equals; an empty temporary material list yields false.
        return viewItem.TempMaterialList.Any(x => x.Name.Equals(viewItem.SelectedMaterialName));
    }

    private bool NewFocusInValid(System.Windows.DependencyObject dependencyObject)
    {
        var focusedElement = System.Windows.Input.FocusManager.GetFocusedElement(this);
        
        // The new focus counts as invalid when nothing has focus, when CancelButton has focus, or
        // when the focused button sits directly inside the given element.
        return focusedElement == null || IsCancelButton(focusedElement) || IsSameStackPanelButton(focusedElement, dependencyObject);
    }
    
    private bool IsCancelButton(System.Windows.IInputElement focusedElement)
    {
        return (focusedElement as Button)?.Name.Equals("CancelButton") ?? false;
    }

    private bool IsSameStackPanelButton(System.Windows.IInputElement focusedElement, System.Windows.DependencyObject dependencyObject)
    {
        if (focusedElement is not Button button)
        {
            return false;
        }
        
        // Only the direct parent is compared, so a button nested deeper inside the given element
        // does not count.
        return button.Parent == dependencyObject;
    }

    void ICloseable.Close()
    {
        Close();
    }

    #endregion
}

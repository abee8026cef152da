/*
 * Style selector for a combo box: a CrossSectionProfileType whose IsEnabled is false gets a new
 * ComboBoxItem style that collapses it, hiding it from the list. Any other item gets null, keeping
 * the default style.
 */
using System.Windows;
using System.Windows.Controls;
using AlignmentCreator.MVVM.ViewModels.CrossSectionsViewModels;

namespace AlignmentCreator.MVVM.Views.UserControls.Selectors;

public class ComboBoxItemStyleSelector : StyleSelector
{
    public override Style SelectStyle(object item, DependencyObject container)
    {
        if (item is CrossSectionProfileType profileItem)
        {
            if (!profileItem.IsEnabled)
            {
                Style style = new Style(typeof(ComboBoxItem));
                style.Setters.Add(new Setter(UIElement.VisibilityProperty, Visibility.Collapsed));
                return style;
            }
        }

        return null;
    }
}

/*
 * Hides combo box items whose cross-section profile type is disabled by giving them a style that
 * collapses them.
 */
using System.Windows;
using System.Windows.Controls;
using AlignmentCreator.MVVM.ViewModels.CrossSectionsViewModels;

namespace AlignmentCreator.MVVM.Views.UserControls.Selectors
{
    public class ComboBoxItemStyleSelector : StyleSelector
    {
		/// <summary>
        /// Стиль для стилизации ComboBoxItem. Стиль задётся динамически в зависимости от состояния CrossSectionProfileType
        /// </summary>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            // Items that are not profile types, or are enabled, get null, which leaves the
            // container with its default style.
            if(item is CrossSectionProfileType profileType)
            {
                if(!profileType.IsEnabled)
                {
                    // A new style is built on each call, holding a single setter that collapses
                    // the item.
                    Style style = new Style(typeof(System.Windows.Controls.ComboBoxItem));

                    style.Setters.Add(new Setter(Control.VisibilityProperty, Visibility.Collapsed));
                    return style;
                }
            }

            return null;
        }
    }
}

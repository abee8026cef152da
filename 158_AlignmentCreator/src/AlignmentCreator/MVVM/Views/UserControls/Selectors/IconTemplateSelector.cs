/*
 * Chooses an icon template for each CrossSectionProfileType by its IconKey string. The three known
 * keys map to the cross slope, break point and align-to-edge templates. Any other key, and any
 * item that is not a profile type, falls back to FamilyProfileTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using AlignmentCreator.MVVM.ViewModels.CrossSectionsViewModels;

namespace AlignmentCreator.MVVM.Views.UserControls.Selectors;

public class IconTemplateSelector : DataTemplateSelector
{
    /// <summary>
    /// The four templates are assigned by whoever creates the selector; one left unset makes
    /// SelectTemplate return null for its items.
    /// </summary>
    public DataTemplate CrossSlopeTemplate { get; set; }
    public DataTemplate BreakPointTemplate { get; set; }
    public DataTemplate AlignToEdgeTemplate { get; set; }
    public DataTemplate FamilyProfileTemplate { get; set; }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        if (item is CrossSectionProfileType profileItem)
        {
            switch (profileItem.IconKey)
            {
                case "CrossSlopeIcon":
                    return CrossSlopeTemplate;
                case "BreakPointIcon":
                    return BreakPointTemplate;
                case "AlignToEdgeIcon":
                    return AlignToEdgeTemplate;
                default:
                    return FamilyProfileTemplate;
            }
        }

        return FamilyProfileTemplate;
    }
}

/*
 * Picks the icon template for a cross-section profile type from its IconKey, falling back to the
 * family profile template.
 */
using System.Windows;
using System.Windows.Controls;
using AlignmentCreator.MVVM.ViewModels.CrossSectionsViewModels;

namespace AlignmentCreator.MVVM.Views.UserControls.Selectors
{
    public class IconTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// These templates must be assigned where the selector is declared; an unassigned one makes
        /// the matching items get a null template.
        /// </summary>
        public DataTemplate CrossSlopeTemplate { get; set; }
        public DataTemplate BreakPointTemplate { get; set; }
        public DataTemplate AlignToEdgeTemplate { get; set; }
        public DataTemplate FamilyProfileTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is CrossSectionProfileType profileType)
            {
                // Any unrecognized key, and any item that is not a profile type, falls back to
                // FamilyProfileTemplate.
                switch (profileType.IconKey)
                {
                    case "CrossSlopeIcon":
                        return CrossSlopeTemplate;
                    case "BreakPointIcon":
                        return BreakPointTemplate;
                    case "AlignToEdgeIcon":
                        return AlignToEdgeTemplate;
                    case "FamilyProfileIcon":
                        return FamilyProfileTemplate;
                    default:
                        return FamilyProfileTemplate;
                }
            }

            return FamilyProfileTemplate;
        }
    }
}

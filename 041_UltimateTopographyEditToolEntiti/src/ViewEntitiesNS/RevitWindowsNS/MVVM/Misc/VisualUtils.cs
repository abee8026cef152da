/*
 * Helpers for walking the WPF visual tree, both upward to a named ancestor and downward to collect
 * descendants of one type.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc
{
    public static partial class VisualUtils
    {
        /// <summary>
        /// Starts from the element's parent, so the element itself is never matched. Each step up
        /// must be a FrameworkElement, and the walk returns null after passing the root.
        /// </summary>
        public static T FindVisualParent<T>(FrameworkElement element, string name) where T : FrameworkElement
        {
            var parent = (FrameworkElement)VisualTreeHelper.GetParent(element);

            while (parent != null)
            {
                // Both the type and the exact, case-sensitive Name must match. A correctly typed
                // ancestor with another name is skipped and the search goes on upward.
                if (parent is T correctlyTyped && correctlyTyped.Name == name)
                    return correctlyTyped;

                parent = (FrameworkElement)VisualTreeHelper.GetParent(parent);
            }

            return null;
        }

        public static List<T> GetVisualChildCollection<T>(object parent) where T : Visual
        {
            var visualCollection = new List<T>();
            // The as cast yields null for objects that are not DependencyObjects. The list is
            // allocated here and filled by the DependencyObject overload.
            GetVisualChildCollection(parent as DependencyObject, visualCollection);
            return visualCollection;
        }
    }
}

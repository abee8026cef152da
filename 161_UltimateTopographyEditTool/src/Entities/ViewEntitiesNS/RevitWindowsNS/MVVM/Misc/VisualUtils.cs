/*
 * Helpers that walk the WPF visual tree. One goes upward to the nearest ancestor that has both a
 * given type and a given Name. The other goes downward, collecting descendants of a given type
 * into a list.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc
{
    public static partial class VisualUtils
    {
        public static T FindVisualParent<T>(FrameworkElement element, string name)
            where T : FrameworkElement
        {
            // The search starts at the element's parent, so the element itself is never returned.
            // It ends with null once GetParent reaches the root.
            var parent = (FrameworkElement) VisualTreeHelper.GetParent(element);
            while (parent != null)
            {
                // Both the type and the Name must match; ancestors of the right type but another
                // name are passed over.
                if (parent is T correctlyTyped)
                {
                    if (parent.Name == name)
                        return correctlyTyped;
                }

                parent = (FrameworkElement)VisualTreeHelper.GetParent(parent);
            }

            return null;
        }

        public static List<T> GetVisualChildCollection<T>(object parent) where T : Visual
        {
            var visualCollection = new List<T>();
            // The recursive overload fills this list in depth-first order, matching the child
            // index order at each level.
            GetVisualChildCollection(parent as DependencyObject, visualCollection);
            return visualCollection;
        }

        /// <summary>
        /// Once a child matches T, its descendants are not searched.
        /// </summary>
        private static void GetVisualChildCollection<T>(DependencyObject parent, List<T> visualCollection) where T : Visual
        {
            var count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T match)
                    visualCollection.Add(match);
                else if (child != null)
                    GetVisualChildCollection(child, visualCollection);
            }
        }
    }
}

/*
 * Extension methods that search WPF element trees. They can walk upward through visual parents or
 * logical Parent links, or downward depth-first for the first child of a type, optionally with a
 * given Name. They can also collect all children of a type, or find the header that belongs to a
 * DataGrid column. Each search is a recursion or a loop over VisualTreeHelper and keeps no state
 * between calls, so the methods can be called in any order. The downward searches give null, or an
 * empty list, when nothing matches.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace PlantingFamilyManager.Common
{
    public static class VisualTreeHelperExtensions
    {
        public static T FindParent<T>(this DependencyObject child)
            where T : DependencyObject
        {
            var parent = VisualTreeHelper.GetParent(child);

            // Tests the direct parent first and recurses only when it is not a T, so the nearest
            // matching ancestor wins; reaching the root gives null.
            return parent == null
                ? default(T)
                : (parent is T ? (T)parent : FindParent<T>(parent));
        }

        public static T FindParentNotVisual<T>(this FrameworkElement child)
            where T : DependencyObject
        {
            // Follows FrameworkElement.Parent, the logical parent, instead of the visual parent,
            // and stops with null as soon as a parent is missing or is not a FrameworkElement.
            var parent = child.Parent as FrameworkElement;
            return parent == null
                ? default(T)
                : (parent is T ? parent as T : FindParentNotVisual<T>(parent));
        }
        
        public static T FindChild<T>(this DependencyObject parent, string childName)
            where T : DependencyObject
        {
            if (parent == null) return default(T);

            // The search is depth-first and pre-order: a child is tested before its own subtree,
            // and the whole subtree of child 0 is searched before child 1. So a deep match under
            // an earlier child beats a shallow one under a later child.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                if (child != null && child is T && ((FrameworkElement)child).Name == childName)
                    return (T)child;

                var childOfChild = FindChild<T>(child, childName);
                if (childOfChild != null)
                    return childOfChild;
            }

            return default(T);
        }

        public static T FindChild<T>(this DependencyObject parent)
            where T : DependencyObject
        {
            if (parent == null) return default(T);

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                // Unlike the overload above, any element of type T matches whatever its Name.
                if (child != null && child is T)
                    return (T)child;

                var childOfChild = FindChild<T>(child);
                if (childOfChild != null)
                    return childOfChild;
            }

            return default(T);
        }

        public static List<T> GetVisualChildCollection<T>(this object parent) where T : Visual
        {
            List<T> visualCollection = new List<T>();
            GetVisualChildCollection(parent as DependencyObject, visualCollection);
            return visualCollection;
        }


        private static void GetVisualChildCollection<T>(DependencyObject parent, List<T> visualCollection) where T : Visual
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                // A matching child is added and its own subtree is not searched, so a T nested
                // inside another T is not collected.
                if (child is T)
                {
                    visualCollection.Add(child as T);
                }
                else if (child != null)
                {
                    GetVisualChildCollection(child, visualCollection);
                }
            }
        }

        public static DataGridColumnHeader GetHeader(this DataGridColumn column, DependencyObject reference)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(reference); i++)
            {
                var child = VisualTreeHelper.GetChild(reference, i);
                DataGridColumnHeader colHeader = child as DataGridColumnHeader;
                // Compares by reference, so the header must be the one generated for this exact
                // column instance; the search recurses depth-first into every child until it finds
                // it.
                if (colHeader != null && colHeader.Column == column)
                    return colHeader;
                colHeader = GetHeader(column, child);
                if (colHeader != null)
                    return colHeader;
            }
            return null;
        }

        public static FrameworkElement FindRootParent(this DependencyObject child)
        {
            if (child == null) return null;

            FrameworkElement result = null;
            DependencyObject parent = child;
            // Climbs the visual tree until it finds an element whose Tag equals the
            // PathBrowserItem resource string. If none does, the loop stops at the root and
            // returns the root cast to FrameworkElement, which is null when the root is not one.
            while (parent != null)
            {
                result = parent as FrameworkElement;
                // The cast on the line above gives null for a visual that is not a
                // FrameworkElement, and such a visual is passed over.
                if (result != null && result.Tag is string && Equals(result.Tag, Properties.Resources.PathBrowserItem)) break;

                var temparent = VisualTreeHelper.GetParent(parent);

                if (temparent == null)
                {
                    break;
                }
                parent = temparent;
            }
            return result;
        }
    }
}

/*
 * Search helpers for the WPF visual tree. One walks up for an ancestor of a given type and name,
 * one searches down depth-first for a named descendant, and one collects every descendant of a
 * type. Name matches use string equality, so they are exact and case-sensitive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Grid = System.Windows.Controls.Grid;

namespace ML.NewPickObjectAndOptionsBar.Common
{
    public static class VisualUtils
    {
        /// <summary>
        /// Starts at the element's parent, so the element itself is never returned. Returns null
        /// once the walk passes the root or reaches a parent that is not a FrameworkElement.
        /// </summary>
        public static T FindVisualParent<T>(FrameworkElement element, string name) where T : FrameworkElement
        {
            var parent = VisualTreeHelper.GetParent(element) as FrameworkElement;
            while (parent != null)
            {
                var correctlyTyped = parent as T;
                if (correctlyTyped != null)
                {
                    if (parent.Name == name)
                    {
                        return correctlyTyped;
                    }
                }

                parent = VisualTreeHelper.GetParent(parent) as FrameworkElement;
            }

            return null;
        }

        /// <summary>
        /// Pre-order, depth-first: each child is tested before its own descendants and before its
        /// later siblings. Children that are not FrameworkElements are skipped together with their
        /// subtrees. An exception while handling one child is swallowed, and the loop goes on to
        /// the next child.
        /// </summary>
        public static T FindVisualChild<T>(FrameworkElement element, string name) where T : Visual
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                try
                {
                    var child = VisualTreeHelper.GetChild(element, i) as FrameworkElement;
                    if (child != null)
                    {
                        var correctlyTyped = child as T;
                        if (correctlyTyped != null)
                        {
                            if (child.Name == name)
                            {
                                return correctlyTyped;
                            }
                        }

                        // Recurses even when the child has the right type but the wrong name,
                        // because a match may sit deeper in that subtree.
                        var foundChild = FindVisualChild<T>(child, name);
                        if (foundChild != null)
                        {
                            return foundChild;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            
            return null;
        }
        /// <summary>
        /// The first child of the type in document order, whatever its name.
        /// </summary>
        public static T FindVisualChild<T>(FrameworkElement element) where T : Visual
        {
            // Because collection stops descending at each match, this is the first match reached
            // in depth-first order.
            return GetVisualChildCollection<T>(element).FirstOrDefault();
        }

        public static List<T> GetVisualChildCollection<T>(object parent) where T : Visual
        {
            var visualCollection = new List<T>();
            GetVisualChildCollection(parent as DependencyObject, visualCollection);
            return visualCollection;
        }

        /// <summary>
        /// A matching child is added and its subtree is not searched, so a T nested inside another
        /// T is left out. Example: for T = Grid, a Grid inside a Grid yields only the outer one.
        /// </summary>
        private static void GetVisualChildCollection<T>(DependencyObject parent, List<T> visualCollection) where T : Visual
        {
            var count = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                if (child is T)
                {
                    visualCollection.Add(child as T);
                } else if (child != null)
                {
                    GetVisualChildCollection(child, visualCollection);
                }
            }
        }
    }
}

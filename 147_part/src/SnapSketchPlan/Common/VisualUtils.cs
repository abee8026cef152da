using System;
using System.Windows;
using System.Windows.Media;

namespace SnapSketchPlan.Common
{
    internal static class VisualUtils
    {
        /// <summary>
        /// Depth-first search: each child is checked before its own subtree, so the first match in
        /// document order wins. Only FrameworkElement children are examined or descended into.
        /// </summary>
        public static T FindVisualChild<T>(FrameworkElement element, string name) where T : Visual
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                try
                {
                    if (VisualTreeHelper.GetChild(element, i) is FrameworkElement child)
                    {
                        if (child is T correctlyTyped && child.Name == name)
                            return correctlyTyped;

                        var foundChild = FindVisualChild<T>(child, name);
                        if (foundChild != null)
                            return foundChild;
                    }
                }
                catch (Exception)
                {
                }
            }

            return null;
        }
    }
}

/*
 * Recursively walks the visual tree under a parent and gives each FrameworkElement child of each
 * WrapPanel the given margin, centering it vertically. Children that already have that margin are
 * skipped, so their vertical alignment is left unchanged. Each level catches its own exceptions: a
 * failure ends the walk under that one parent, and outer levels go on with their remaining
 * children.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LineScatterIoC.Others
{
    public static class VisualTreeHelperExtensions
    {
        public static void SetWrapPanelChildrenMargin(DependencyObject parent, Thickness margin)
        {
            if (parent == null)
                return;

            try
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                    var childControl = child as WrapPanel;
                    if (childControl != null)
                    {
                        foreach (var c in childControl.Children)
                        {
                            var d = c as FrameworkElement;
                            if (d != null && d.Margin != margin)
                            {
                                d.Margin = margin;
                                d.VerticalAlignment = VerticalAlignment.Center;
                            }
                        }
                    }

                    // Recursion goes into every child, WrapPanels included, so nested panels at
                    // any depth are reached.
                    SetWrapPanelChildrenMargin(child, margin);
                }
            }
            catch (Exception) { }
        }
    }
}

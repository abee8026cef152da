/*
 * Walks up the WPF visual tree to the first object of type T, which may be the start itself. It
 * returns null when the start is null or no ancestor matches.
 */
using System.Windows;
using System.Windows.Media;

namespace LineScatterIoC.Entities.RevitWindowNS.MVVM.View.TemplateSelectors
{
    public static class DependencyObjectExtensions
    {
        public static T GetVisualParent<T>(this DependencyObject child) where T : Visual
        {
            while ((child != null) && !(child is T))
            {
                child = VisualTreeHelper.GetParent(child);
            }

            return child as T;
        }
    }
}

/*
 * Attached bool property that lets a binding move keyboard focus: setting it to true focuses the
 * element.
 */
using System.Windows;

namespace AI.RevitFloorIsogypsumGenerator.Views.AttachedProperties
{
    public static class FocusExtension
    {
        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.RegisterAttached("IsFocused", typeof(bool), typeof(FocusExtension),
                new UIPropertyMetadata(false, OnIsFocusedPropertyChanged));

        public static bool GetIsFocused(DependencyObject obj)
        {
            return (bool) obj.GetValue(IsFocusedProperty);
        }

        public static void SetIsFocused(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFocusedProperty, value);
        }

        private static void OnIsFocusedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uie = (UIElement) d;
            var isFocused = (bool) e.NewValue;
            // Only a change to true focuses; because the callback fires only on change, focusing
            // again needs false and then true.
            if (isFocused)
                uie.Focus();
        }
    }
}

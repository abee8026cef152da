using System.Windows;

namespace EnvironmentTextBox
{
    public static class FrameworkElementExtensions
    {
        /// <summary>
        /// Called once the window holding the box has loaded: shows the box's internal value as text in the
        /// document's units. A value that never changed from its default raised no change callback, so its
        /// text would otherwise stay empty.
        /// </summary>
        public static void ParseElement(this FrameworkElement rootElement, EnvTextBox textBox)
        {
            textBox.SetValueInInternalUnits(textBox.InternalValue);
        }
    }
}

// Stand-in for WPF's PresentationFramework under Mono: a message box that prints itself and answers its default.
namespace System.Windows
{
    public sealed class MessageBox
    {
        private MessageBox()
        {
        }

        public static MessageBoxResult Show(string messageBoxText)
        {
            Console.WriteLine($"MessageBox {messageBoxText}");
            return MessageBoxResult.OK;
        }

        /// <summary>The default answer is the first button's: OK, or Yes.</summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.WriteLine($"MessageBox [{caption}] {messageBoxText}");
            return button == MessageBoxButton.YesNo || button == MessageBoxButton.YesNoCancel ? MessageBoxResult.Yes : MessageBoxResult.OK;
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            Console.WriteLine($"MessageBox [{caption}] {messageBoxText}");
            return MessageBoxResult.OK;
        }
    }
}

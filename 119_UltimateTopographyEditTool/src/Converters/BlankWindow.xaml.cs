using System.Windows;

namespace Converters {
    /// <summary>
    /// Interaction logic for BlankWindow.xaml
    /// </summary>
    internal sealed partial class BlankWindow : Window {
        /// <summary>
        /// Window with no logic of its own.
        /// </summary>
        public BlankWindow() {
            InitializeComponent();
        }
    }
}

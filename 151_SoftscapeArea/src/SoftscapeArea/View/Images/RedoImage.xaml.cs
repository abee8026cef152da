using System.Windows;
using System.Windows.Controls;

namespace SoftscapeArea.View.Images
{
    /// <summary>
    /// Логика взаимодействия для RedoImage.xaml
    /// </summary>
    public partial class RedoImage : UserControl
    {
        /// <summary>
        /// Only loads the redo arrow icon from the XAML.
        /// </summary>
        public RedoImage()
        {
            InitializeComponent();
        }
    }
}

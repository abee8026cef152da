using System.Windows;
using System.Windows.Controls;

namespace SoftscapeArea.View.Images
{
    /// <summary>
    /// Логика взаимодействия для UndoImage.xaml
    /// </summary>
    public partial class UndoImage : UserControl
    {
        /// <summary>
        /// Only loads the undo arrow icon from the XAML.
        /// </summary>
        public UndoImage()
        {
            InitializeComponent();
        }
    }
}

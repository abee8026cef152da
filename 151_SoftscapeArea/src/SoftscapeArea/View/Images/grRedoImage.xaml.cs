using System.Windows;
using System.Windows.Controls;

namespace SoftscapeArea.View.Images
{
    /// <summary>
    /// Логика взаимодействия для grRedoImage.xaml
    /// </summary>
    public partial class grRedoImage : UserControl
    {
        /// <summary>
        /// Only loads the grRedoImage icon defined in the XAML.
        /// </summary>
        public grRedoImage()
        {
            InitializeComponent();
        }
    }
}

using System.Windows;
using System.Windows.Controls;

namespace SoftscapeArea.View.Images
{
    /// <summary>
    /// Логика взаимодействия для grUndoImage.xaml
    /// </summary>
    public partial class grUndoImage : UserControl
    {
        /// <summary>
        /// Only loads the grUndoImage icon defined in the XAML.
        /// </summary>
        public grUndoImage()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a XAML icon user control; the constructor only loads the markup defined in
 * RefreshCrossSections.xaml.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlignmentCreator.MVVM.Views.Icons.XAML {
    /// <summary>
    /// Логика взаимодействия для RefreshCrossSections.xaml
    /// </summary>
    public partial class RefreshCrossSections : UserControl
    {
        public RefreshCrossSections()
        {
            InitializeComponent();
        }
    }
}

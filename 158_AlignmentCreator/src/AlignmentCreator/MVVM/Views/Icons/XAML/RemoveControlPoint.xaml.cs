/*
 * Code-behind for a XAML icon user control; its constructor only loads the markup from
 * RemoveControlPoint.xaml.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlignmentCreator.MVVM.Views.Icons.XAML {
    /// <summary>
    /// Логика взаимодействия для RemoveControlPoint.xaml
    /// </summary>
    public partial class RemoveControlPoint : UserControl
    {
        public RemoveControlPoint()
        {
            InitializeComponent();
        }
    }
}

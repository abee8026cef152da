/*
 * Code-behind for a XAML icon user control whose constructor only loads the markup from
 * RemovePoint.xaml.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlignmentCreator.MVVM.Views.Icons.XAML {
    /// <summary>
    /// Логика взаимодействия для RemovePoint.xaml
    /// </summary>
    public partial class RemovePoint : UserControl
    {
        public RemovePoint()
        {
            InitializeComponent();
        }
    }
}

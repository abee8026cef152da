/*
 * Code-behind for a XAML icon user control; its constructor only loads the markup from
 * RemoveVertexPoint.xaml.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlignmentCreator.MVVM.Views.Icons.XAML {
    /// <summary>
    /// Логика взаимодействия для RemoveVertexPoint.xaml
    /// </summary>
    public partial class RemoveVertexPoint : UserControl
    {
        public RemoveVertexPoint()
        {
            InitializeComponent();
        }
    }
}

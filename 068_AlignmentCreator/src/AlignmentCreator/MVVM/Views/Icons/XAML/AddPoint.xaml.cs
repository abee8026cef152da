using System.Windows;
using System.Windows.Controls;

namespace AlignmentCreator.MVVM.Views.Icons.XAML
{
    /// <summary>
    /// Interaction logic for AddPoint.xaml
    /// </summary>
    public partial class AddPoint : UserControl
    {
        public AddPoint()
        {
            // Builds the vector icon declared in AddPoint.xaml; there is no code-behind logic.
            InitializeComponent();
        }
    }
}

using System.Windows;
using System.Windows.Controls;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.View
{
    /// <summary>
    ///     Логика взаимодействия для MainWindowView.xaml
    /// </summary>
    public partial class MainWindowView : Window
    {
        /// <summary>
        ///     Конструктор окна
        /// </summary>
        public MainWindowView()
        {
            // Loads the window layout.
            InitializeComponent();
        }
    }
}

using System.Windows;

namespace ResultingSurfaceIoC.Entities.ResultsViewNS.MVVM.View
{
    /// <summary>
    /// Логика взаимодействия для ResultsWindow.xaml
    /// </summary>
    public partial class ResultsWindow : Window
    {
        /// <summary>
        /// This constructor only loads the XAML layout.
        /// </summary>
        public ResultsWindow()
        {
            InitializeComponent();
        }
    }
}

using System.Windows;

namespace UltimateTopographyEditTool.Tests.ResultsViewNS.MVVM.View
{
    /// <summary>
    /// Логика взаимодействия для ResultsWindow.xaml
    /// </summary>
    internal partial class ResultsWindow : Window
    {
        public ResultsWindow()
        {
            // Loads the grid defined in the XAML, which binds to Items.
            InitializeComponent();
        }
    }
}

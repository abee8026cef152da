using System.Windows;

namespace ResultingSurfaceIoC.Entities.ResultsViewNS.MVVM.View
{
  /// <summary>
  /// Логика взаимодействия для ResultsWindow.xaml
  /// </summary>
  public partial class ResultsWindow : Window
  {
    /// <summary>
    /// Empty results shell; the content is supplied elsewhere.
    /// </summary>
    public ResultsWindow()
    {
      InitializeComponent();
    }
  }
}

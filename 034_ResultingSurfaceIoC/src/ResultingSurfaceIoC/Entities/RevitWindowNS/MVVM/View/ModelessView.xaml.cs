using System.Windows;
using System.Windows.Controls;

namespace ResultingSurfaceIoC.Entities.RevitWindowNS.MVVM.View
{
  /// <summary>
  /// Логика взаимодействия для ModelessView.xaml
  /// </summary>
  public partial class ModelessView : Window, ICloseable
  {
    /// <summary>
    /// Gives view models a way to close this modeless window through ICloseable.
    /// </summary>
    void ICloseable.Close()
    {
      base.Close();
    }
  }
}

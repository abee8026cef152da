/*
 * Lets code that holds only an ICloseable close this filter window; the explicit interface method
 * forwards to Window.Close.
 */
using System.Windows;
using System.Windows.Controls;
using ResultingSurfaceIoC.Entities.RevitWindowNS.MVVM.View;

namespace ResultingSurfaceIoC.Entities.RevitWindowNS.FilterWindowNS.MVVM.View
{
  /// <summary>
  /// Логика взаимодействия для FilterWindowView.xaml
  /// </summary>
  public partial class FilterWindowView : Window, ICloseable
  {
    void ICloseable.Close()
    {
      base.Close();
    }
  }
}

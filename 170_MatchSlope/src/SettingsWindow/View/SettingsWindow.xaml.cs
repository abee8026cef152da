/*
 * Code-behind for the settings window; it sets the window icon through LocalizationHelper before
 * the XAML is loaded.
 */
using System.Windows;
using MatchSlope.Common;
using MatchSlope.MVVM.View;

namespace MatchSlope.SettingsWindow.View
{
  /// <summary>
  /// Interaction logic for SettingsWindow.xaml
  /// </summary>
  public partial class SettingsWindow : ICloseable
  {
    public SettingsWindow()
    {
      Icon = LocalizationHelper.GetIconSource();

      InitializeComponent();
      // Reading the static member ensures the EnvTextBox type's static initialization has run; the
      // discard drops the value.
      _ = EnvironmentTextBox.EnvTextBox.UnitTypeProperty;
    }
  }
}

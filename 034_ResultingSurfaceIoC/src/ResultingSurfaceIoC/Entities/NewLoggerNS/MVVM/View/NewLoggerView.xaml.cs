/*
 * Drives a progress window with up to three progress bars and their captions, a log, a time label
 * and a toggleable log panel. Each UI change goes through the control's Dispatcher.Invoke at
 * Background priority, which blocks the caller until the UI thread has applied it. Step names are
 * stored per level, so later percentage updates rebuild each caption as name followed by percent.
 * SetText and UpdateProgressBar share one lock, so a stored name and its percentage are updated
 * together.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC.Entities.NewLoggerNS.MVVM.View
{
  /// <summary>
  /// Логика взаимодействия для NewLoggerView.xaml
  /// </summary>
  public partial class NewLoggerView : Window
  {
    int FirstPercent = 0;
    string FirstStepText = "";
    string SecondStepText = "";
    int SecondPercent = 0;
    int ThirdPercent = 0;
    string ThirdStepText = "";

    private object locker = new();

    void AlterVisible(int Amount)
    {
      // Amount 1 shows only the first bar; 2 adds the second; 3 or more shows all three.
      Visibility visible = Amount >= 2 ? Visibility.Visible : Visibility.Collapsed;
      AlterVisible(secondProgressBar, visible);
      AlterVisible(secondTextBlock, visible);

      Visibility visible1 = Amount >= 3 ? Visibility.Visible : Visibility.Collapsed;
      AlterVisible(thirdProgressBar, visible1);
      AlterVisible(thirdTextBlock, visible1);
    }
    void AlterVisible(FrameworkElement element, Visibility visibility)
    {
      element.Dispatcher.Invoke(() => element.Visibility = visibility, DispatcherPriority.Background);
    }
    public void SetFirstValue(int value)
    {
      firstProgressBar.Dispatcher.Invoke(() => firstProgressBar.Value = value, DispatcherPriority.Background);
      // The caption joins the stored name and the value with no separator: name "Loading " and 40
      // give "Loading 40%".
      SetFirstText($"{FirstStepText}{value}%");
    }
    public void SetFirstText(string text)
    {
      firstTextBlock.Dispatcher.Invoke(() => firstTextBlock.Text = text, DispatcherPriority.Background);
    }
    public void SetSecondaryValue(int value)
    {
      secondProgressBar.Dispatcher.Invoke(() => secondProgressBar.Value = value, DispatcherPriority.Background);
      SetSecondText($"{SecondStepText}{value}%");
    }
    public void SetSecondText(string text)
    {
      secondTextBlock.Dispatcher.Invoke(() => secondTextBlock.Text = text, DispatcherPriority.Background);
    }

    void SetThirdValue(int value)
    {
      thirdProgressBar.Dispatcher.Invoke(() => thirdProgressBar.Value = value, DispatcherPriority.Background);
      SetThirdText($"{ThirdStepText}{value}%");
    }
    public void SetThirdText(string text)
    {
      thirdTextBlock.Dispatcher.Invoke(() => thirdTextBlock.Text = text, DispatcherPriority.Background);
    }

    public void AppendLog(string text)
    {
      // Each call adds a new line to the accumulated log text.
      logTextBlock.Dispatcher.Invoke(() => logTextBlock.Text += $"{text}\n", DispatcherPriority.Background);
    }

    void ToggleLogVisibility(object sender, RoutedEventArgs e)
    {
      logScrollViewer.Dispatcher.Invoke(() => LogScrollViewerVisibility(), DispatcherPriority.Background);
    }

    public void SetTimeText(string text)
    {
      timeTextBlock.Dispatcher.Invoke(() => timeTextBlock.Text = text, DispatcherPriority.Background);
    }

    public void SetText(string envStepName, int level)
    {
      lock (locker)
      {
        // Levels 1, 2 and 3 set the first, second and third captions; other levels are ignored.
        switch (level)
        {
          case 1:
            FirstStepText = envStepName;
            SetFirstText($"{FirstStepText}{FirstPercent}%");
            break;
          case 2:
            SecondStepText = envStepName;
            SetSecondText($"{SecondStepText}{SecondPercent}%");
            break;
          case 3:
            ThirdStepText = envStepName;
            SetThirdText($"{ThirdStepText}{ThirdPercent}%");
            break;
        }
      }
    }

    public void UpdateProgressBar(int value, int level)
    {
      lock (locker)
      {
        // Level 0 drives the first bar, 1 the second and 2 the third; other levels are ignored.
        switch (level)
        {
          case 0:
            FirstPercent = value;
            SetFirstValue(value);
            break;
          case 1:
            SecondPercent = value;
            SetSecondaryValue(value);
            break;
          case 2:
            ThirdPercent = value;
            SetThirdValue(value);
            break;
        }
      }
    }

    Visibility LogScrollViewerVisibility()
    {
      // Collapsed becomes Visible, and any other state, Hidden included, becomes Collapsed.
      Visibility vis = logScrollViewer.Visibility == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
      logScrollViewer.Visibility = vis;
      return vis;
    }
  }
}

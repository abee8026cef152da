using System.Windows;
using System.Windows.Controls;

namespace ArrangeWalls.UI.Views
{
    /// <summary>
    /// The progress of an arrange run; its Cancel button asks the run to stop (the run checks IsCancelled between
    /// wall sequences and rolls everything back).
    /// </summary>
    public class ProgressWindow : Window
    {
        public ProgressWindow()
        {
            Title = LocalizationHelper.Translate("titleProgress");
            SizeToContent = SizeToContent.WidthAndHeight;
            var cancel = new Button { Content = LocalizationHelper.Translate("btnCancel"), Margin = new Thickness(10) };
            cancel.Click += (sender, e) => IsCancelled = true;
            Content = cancel;
        }

        public bool IsCancelled { get; private set; }
    }
}

/*
 * Turns a GDI+ Bitmap into a WPF BitmapSource for image bindings, and also supplies RelayCommand,
 * an ICommand built on delegates. The conversion is one-way, and ConvertBack always throws.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing;
using System.Globalization;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Media.Imaging;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed class BitmapToImageSourceConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter,
        CultureInfo culture)
    {
        Bitmap source = value as Bitmap;
        // Any value that is not a Bitmap, null included, throws here instead of binding an empty
        // image.
        if (source == null)
        {
            throw new ArgumentNullException("source");
        }

        // Locking as Format32bppArgb gives 4 bytes per pixel in B,G,R,A memory order, which
        // matches the Bgra32 target format.
        BitmapData sourceData = source.LockBits(new System.Drawing.Rectangle(0, 0,
            source.Width, source.Height), ImageLockMode.ReadWrite,
            PixelFormat.Format32bppArgb);

        try
        {
            var width = sourceData.Width;
            var height = sourceData.Height;
            // For a 100 by 50 bitmap this is 100*50*4 = 20000 bytes.
            var length = width * height * 4;

            System.Windows.Media.Imaging.BitmapSource resultBitmap;
            resultBitmap = System.Windows.Media.Imaging.BitmapSource.Create(source.Width, source.Height,
                source.HorizontalResolution, source.VerticalResolution,
                System.Windows.Media.PixelFormats.Bgra32, null, sourceData.Scan0,
                length, sourceData.Stride);

            return resultBitmap;
        }
        finally
        {
            // Runs even if Create throws, so the bitmap is never left locked.
            source.UnlockBits(sourceData);
        }
    }
    public object ConvertBack(object value, Type targetType, object parameter,
        CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

internal sealed class RelayCommand : System.Windows.Input.ICommand
{
    private Action<object> m_execute;
    private Func<object, bool> m_canExecute;
    public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
    {
        m_execute = execute;
        m_canExecute = canExecute;
    }
    /// <summary>
    /// Tied to CommandManager.RequerySuggested, so WPF asks CanExecute again on its own input
    /// events.
    /// </summary>
    public event EventHandler CanExecuteChanged
    {
        add { System.Windows.Input.CommandManager.RequerySuggested += value; }
        remove { System.Windows.Input.CommandManager.RequerySuggested -= value; }
    }
    public bool CanExecute(object parameter)
    {
        // With no predicate the command can always run.
        bool tempResult = m_canExecute == null ? true : m_canExecute(parameter);
        return tempResult;
    }
    public void Execute(object parameter)
    {
        m_execute(parameter);
    }
    
}

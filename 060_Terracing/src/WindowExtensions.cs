/*
 * Helpers for WPF windows shown inside Revit. They set a window's owner and start position through
 * WindowProvider, find Revit's main window as a WPF Window, and convert a GDI+ Bitmap into a
 * frozen BitmapImage.
 */
using NordeZa.InterfaceTools.WindowTools;
using Autodesk.Revit.UI;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

internal static class WindowExtensions
{
    public static void SetWindowOwnerAndPosition(UIApplication uiApp, Window window)
    {
        WindowProvider.SetRevitAsFather(window, uiApp);
        System.Drawing.Point location = WindowProvider.GetLocationPoint(uiApp);
        // A manual startup location is needed, otherwise WPF ignores the Top and Left values set
        // next.
        window.WindowStartupLocation = WindowStartupLocation.Manual;
        window.Top = location.Y;
        window.Left = location.X;
    }

    public static Window GetMainWindow(UIApplication uiApp)
    {
        Visual rootVisual = null;
        try
        {
            HwndSource source = HwndSource.FromHwnd(uiApp.MainWindowHandle);
            // The result is null when the handle has no WPF source, when the lookup throws, or
            // when the root visual is not a Window.
            rootVisual = source != null ? source.RootVisual : null;
        }
        catch
        {
            rootVisual = null;
        }
        return rootVisual as Window;
    }

    public static BitmapImage ToBitmapImage(this Bitmap bitmap)
    {
        using (MemoryStream stream = new MemoryStream())
        {
            bitmap.Save(stream, ImageFormat.Png);
            // Save leaves the stream at its end, so it is rewound before the image reads it.
            stream.Position = 0;
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = stream;
            // OnLoad makes the image read the whole stream during EndInit, so the using block can
            // dispose the stream. Freeze then lets the image be used from other threads.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            image.Freeze();
            return image;
        }
    }
}

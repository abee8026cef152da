/*
 * Helpers for WPF windows hosted in Revit: placing a window over Revit, getting Revit's root WPF
 * window when one exists, and converting GDI+ bitmaps to WPF images.
 */
using System.Drawing.Imaging;
using System.IO;
using Autodesk.Revit.UI;
using static NordeZa.InterfaceTools.WindowTools;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace Terracing.Tools
{
    internal static class WindowTools
    {
        public static void SetStartupLocation(UIApplication uiapp, Window startView)
        {
            WindowProvider.SetRevitAsFather(startView, uiapp);
            var point = WindowProvider.GetLocationPoint(uiapp);
            // Manual is needed for the Top and Left values below to take effect.
            startView.WindowStartupLocation = WindowStartupLocation.Manual;
            startView.Top = point.Y;
            startView.Left = point.X;
        }

        public static Window GetWindowRoot(UIApplication uiapp)
        {
            Visual v = null;
            try
            {
                var source = HwndSource.FromHwnd(uiapp.MainWindowHandle);
                v = source?.RootVisual;
            }
            catch
            {
                // Any failure reading the handle yields null, as does a root visual that is not a
                // Window.
                v = null;
            }

            return v as Window;
        }


        public static BitmapImage ToBitmapImage(this Bitmap bitmap)
        {
            using (var ms = new MemoryStream())
            {
                // The bitmap is round-tripped through PNG in memory.
                bitmap.Save(ms, ImageFormat.Png);
                ms.Position = 0;
                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = ms;
                // OnLoad reads the whole stream at EndInit, so the image stays valid after the
                // stream is disposed, and Freeze makes it usable across threads.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                bitmapImage.Freeze();

                return bitmapImage;
            }
        }
    }
}

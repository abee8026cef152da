/*
 * Converts a GDI+ bitmap into a WPF BitmapSource through a temporary GDI bitmap handle, which is
 * released afterwards.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace AI.RevitFloorIsogypsumGenerator.Views.Converters
{
    public class BitmapSourceConverter
    {
        [DllImport("gdi32")]
        private static extern bool DeleteObject(IntPtr value);

        public static BitmapSource ConvertFromImage(Bitmap image)
        {
            lock (image)
            {
                // GetHbitmap creates a new GDI object that the caller must free; the finally block
                // deletes it even if the conversion throws, so no handle leaks.
                IntPtr intPointer = image.GetHbitmap();

                try
                {
                    //Return the converted image as the form of a BitmapSource in WPF
                    return Imaging.CreateBitmapSourceFromHBitmap(intPointer, IntPtr.Zero, Int32Rect.Empty,
                        BitmapSizeOptions.FromEmptyOptions());
                }
                finally
                {
                    DeleteObject(intPointer);
                }
            }
        }
    }
}

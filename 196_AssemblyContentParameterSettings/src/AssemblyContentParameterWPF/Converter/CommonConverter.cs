/*
 * A static helper that converts a System.Drawing bitmap into a WPF ImageSource outside of
 * bindings. It locks the pixels as 32-bit ARGB and creates a Bgra32 BitmapSource from the locked
 * buffer. It unlocks the bitmap in a finally block. It throws ArgumentNullException on null.
 */
using System;
using System.Drawing;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing.Imaging;

namespace AssemblyContentParameterSettings.AssemblyContentParameterWPF.Converter
{
    public static class CommonConverter
    {
        /// <summary>
        /// Converts bitmap to image source using standard methods.
        /// </summary>
        public static ImageSource ImageConverterFromResource(Bitmap value)
        {
            var bmpppp = value;
            if (bmpppp == null)
            {
                throw new ArgumentNullException("Источник");
            }
            
            // Forcing Format32bppArgb makes every pixel 4 bytes, matching the Bgra32 format and
            // the ×4 buffer size.
            var bmpData = bmpppp.LockBits(
                new Rectangle(0, 0, bmpppp.Width, bmpppp.Height), 
                ImageLockMode.ReadWrite, 
                System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            
            try
            {
                // For example, a 64×64 bitmap needs 64×64×4 = 16384 bytes.
                var bufferSize = bmpData.Width * bmpData.Height * 4;
                var source = BitmapSource.Create(
                    bmpppp.Width, 
                    bmpppp.Height, 
                    bmpppp.HorizontalResolution, 
                    bmpppp.VerticalResolution, 
                    PixelFormats.Bgra32, 
                    null, 
                    bmpData.Scan0, 
                    bufferSize, 
                    bmpData.Stride);
                return source;
            }
            finally
            {
                // The unlock runs on both success and failure, so the bitmap is not left locked.
                bmpppp.UnlockBits(bmpData);
            }
        }
    }
}

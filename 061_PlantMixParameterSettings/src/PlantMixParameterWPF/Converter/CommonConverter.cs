/*
 * Static helper that makes a WPF ImageSource from a System.Drawing Bitmap in code rather than
 * through a binding. It locks the pixels as 32-bit ARGB and copies them into a BitmapSource.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Media;

namespace PlantMixParameterSettings.PlantMixParameterWPF.Converter
{
    public static class CommonConverter
    {
        /// <summary>
        /// Follows the same steps as BitmapToSourceImageConverter.Convert. A null bitmap throws
        /// ArgumentNullException, and the buffer length is width times height times 4, so a 16 by
        /// 16 bitmap gives 1024 bytes.
        /// </summary>
        public static ImageSource ImageConverterFromResource(Bitmap value)
        {
            Bitmap bitmap = value;

            if (bitmap == null)
                throw new ArgumentNullException(PlantmixingResources.FType671);

            BitmapData bitmapData;
            ImageSource checkClos;

            Rectangle rectangle =
                new Rectangle(0, 0, bitmap.Width, bitmap.Height);

            bitmapData =
                bitmap.LockBits(rectangle,
                                ImageLockMode.ReadWrite,
                                System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                int length = rectangle.Width * rectangle.Height * 4;

                checkClos =
                    System.Windows.Media.Imaging.BitmapSource.Create(bitmap.Width,
                                          bitmap.Height,
                                          bitmap.HorizontalResolution,
                                          bitmap.VerticalResolution,
                                          System.Windows.Media.PixelFormats.Bgra32,
                                          null,
                                          bitmapData.Scan0,
                                          length,
                                          bitmapData.Stride);
            }
            finally
            {
                // Unlocked in finally so the bitmap is released even when Create throws; Create
                // has already copied the pixels.
                bitmap.UnlockBits(bitmapData);
            }
            return checkClos;
        }

    }
}

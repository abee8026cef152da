/*
 * Offers the same Bitmap-to-ImageSource copy as BitmapToSourceImageConverter as a static helper,
 * for code that sets an image source directly instead of through a binding.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WF = System.Windows.Forms;

namespace PlantMixParameterSettings.PlantMixParameterWPF.Converter
{
    public static class CommonConverter
    {
        /// <summary>
        /// Convert bitmap to image source
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static ImageSource ImageConverterFromResource(System.Drawing.Bitmap value)
        {
            // The parameter is already typed Bitmap, so this test fails only for null, which
            // throws ArgumentNullException.
            if (value is System.Drawing.Bitmap bm)
            {
                System.Drawing.Imaging.BitmapData bmpData;
                System.Drawing.Rectangle r = new System.Drawing.Rectangle(0, 0, bm.Width, bm.Height);
                bmpData = bm.LockBits(r, System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                try
                {
                    // Same four bytes per Bgra32 pixel; a 32 by 20 image needs 32 * 20 * 4 = 2560
                    // bytes.
                    var size = (r.Width * r.Height) * 4;
                    return BitmapSource.Create(bm.Width, bm.Height, bm.HorizontalResolution, bm.VerticalResolution,
                                                PixelFormats.Bgra32, null, bmpData.Scan0, size, bmpData.Stride);
                }
                finally
                {
                    // Unlocking in finally releases the bitmap's bits even when
                    // BitmapSource.Create throws.
                    bm.UnlockBits(bmpData);
                }
            }
            else
            {
                throw new ArgumentNullException("Image Path is null");
            }
        }
    }
}

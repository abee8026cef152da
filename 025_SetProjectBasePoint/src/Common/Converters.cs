/*
 * Converts a System.Drawing bitmap into a WPF ImageSource by copying its locked pixel buffer, and
 * approximates a real number by a fraction. The fraction search splits off the integer part, then
 * narrows the fractional part between a lower and an upper fraction by taking mediants until one
 * lies within a relative error.
 */
using Autodesk.Revit.DB;
using System.Windows;
using SD = System.Drawing;
using SW = System.Windows;
using SWM = System.Windows.Media;
using SWMI = System.Windows.Media.Imaging;
using System;
using System.IO;

namespace SetProjectBasePoint.Common
{
    public static class Converters
    {
        public static SWM.ImageSource ImageConverterFromResource(SD.Bitmap value)
        {
            SD.Bitmap bitmap = null;

            bitmap = value;
            if (bitmap == null)
                throw new ArgumentNullException(nameof(bitmap));

            var rect = new SD.Rectangle(0, 0, bitmap.Width, bitmap.Height);
            var bitmapData = bitmap.LockBits(
                rect,
                System.Drawing.Imaging.ImageLockMode.ReadWrite,
                System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            try
            {
                // Byte count of the locked buffer at four bytes per pixel for the 32-bit format,
                // so a 16x16 icon gives 1024 bytes.
                var size = (rect.Width * rect.Height) * 4;

                return SWMI.BitmapSource.Create(
                    bitmap.Width,
                    bitmap.Height,
                    bitmap.HorizontalResolution,
                    bitmap.VerticalResolution,
                    SWM.PixelFormats.Bgra32,
                    null,
                    bitmapData.Scan0,
                    size,
                    bitmapData.Stride);
            }
            finally
            {
                // Runs even when Create throws, so the bitmap is never left locked.
                bitmap.UnlockBits(bitmapData);
            }
        }

        public static (int, int) RealToFraction(double value, double accuracy)
        {
            if (accuracy <= 0.0 || accuracy >= 1.0)
            {
                throw new ArgumentOutOfRangeException("accuracy", "Must be > 0 and < 1.");
            }

            int sign = Math.Sign(value);
            if (sign == -1)
            {
                value = Math.Abs(value);
            }

            // accuracy is replaced by error when it is used.
            double error = (sign == 0) ? accuracy : value * accuracy;

            int n = (int)Math.Floor(value);
            value -= n;

            // A fraction within error of a whole number returns that number over 1. For example,
            // 2.999 at accuracy 0.01 has error 0.02999 and fraction 0.999, which is above 0.97, so
            // the result is (3, 1).
            if (value < error)
            {
                return (sign * n, 1);
            }
            else if (1 - error < value)
            {
                return (sign * (n + 1), 1);
            }

            int lowerNum = 0;
            int lowerDen = 1;
            int upperNum = 1;
            int upperDen = 1;

            // Mediant search, shown with 0.75 at accuracy 0.01: 1/2 is too low and 2/3 is too low,
            // then 3/4 lies within 0.7425..0.7575 and returns (3, 4). A negative input such as
            // -2.5 takes the same path on 2.5 and returns (-5, 2).
            while (true)
            {
                int middleNum = lowerNum + upperNum;
                int middleDen = lowerDen + upperDen;

                if (middleDen * (value + error) < middleNum)
                {
                    upperNum = middleNum;
                    upperDen = middleDen;
                }
                else if (middleNum < (value - error) * middleDen)
                {
                    lowerNum = middleNum;
                    lowerDen = middleDen;
                }
                else
                {
                    return ((n * middleDen + middleNum) * sign, middleDen);
                }
            }
        }
    }
}

/*
 * Snapshots a laid-out Canvas into a 96 DPI bitmap using its ActualWidth and ActualHeight
 * truncated to whole pixels, so a 120.7 by 80.2 canvas yields a 120 by 80 image.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace PlantingFamilyManager.Common
{
    public static class WPFElementExtensions
    {
        public static ImageSource ToImageSource(this Canvas canvas)
        {
            RenderTargetBitmap bmp = new RenderTargetBitmap(
                (int)canvas.ActualWidth,
                (int)canvas.ActualHeight,
                96, 96,
                System.Windows.Media.PixelFormats.Pbgra32);
            bmp.Render(canvas);
            ImageSource imgSrc = bmp as ImageSource;
            return imgSrc;
        }
    }
}
